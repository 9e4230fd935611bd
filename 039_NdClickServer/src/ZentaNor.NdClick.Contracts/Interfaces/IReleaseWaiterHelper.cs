/*
 * Contract to release a waiter, reset that release, and ask about it.
 */
namespace ZentaNor.NdClick.Contracts.Interfaces
{
    public interface IReleaseWaiterHelper
    {
        bool WaiterShouldBeReleased();

        void ReleaseWaiter();

        void ResetReleaseWaiter();
    }
}

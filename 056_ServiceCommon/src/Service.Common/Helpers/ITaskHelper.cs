/*
 * Blocking-delay abstraction; TaskHelper implements it with Thread.Sleep.
 */
namespace ZentaNor.LDService.Common.Helpers
{
    public interface ITaskHelper
    {
        void Delay(int millisecondsDelay);
    }
}

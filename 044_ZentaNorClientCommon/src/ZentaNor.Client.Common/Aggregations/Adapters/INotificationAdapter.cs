/*
 * Exposes a parameterless Subscribe and Unsubscribe pair, neither returning a value.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface INotificationAdapter
    {
        void Subscribe();

        void Unsubscribe();
    }
}

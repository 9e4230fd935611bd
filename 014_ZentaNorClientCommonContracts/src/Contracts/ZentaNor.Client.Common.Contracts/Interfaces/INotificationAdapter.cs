/*
 * Contract for a notification handler with a paired Subscribe and Unsubscribe.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface INotificationAdapter
    {
        void Subscribe();
        void Unsubscribe();
    }
}

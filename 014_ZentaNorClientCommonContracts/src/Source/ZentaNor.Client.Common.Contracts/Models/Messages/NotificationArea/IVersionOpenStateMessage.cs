/*
 * Marker interface; it adds no members to IVersionNotificationMessage.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public interface IVersionOpenStateMessage : IVersionNotificationMessage
    {
    }
}

/*
 * Version message that adds nothing to its base, so only its type sets it apart.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public class VersionDeletedByDlpNotificationMessage : VersionNotificationMessageBase
    {
    }
}

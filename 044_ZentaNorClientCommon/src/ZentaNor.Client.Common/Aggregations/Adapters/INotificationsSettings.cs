/*
 * Adds read-write notification settings to IBaseSettings: an upload mode and a document count as
 * plain ints, plus an OfflineModeNotification value.
 */
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface INotificationsSettings : IBaseSettings
    {
        int UploadingNotificationMode { get; set; }

        int NotificationDocumentsNumber { get; set; }

        OfflineModeNotification OfflineModeNotification { get; set; }
    }
}

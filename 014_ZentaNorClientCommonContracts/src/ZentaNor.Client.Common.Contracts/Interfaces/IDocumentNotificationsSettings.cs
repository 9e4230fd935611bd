/*
 * CA1040 is suppressed here; the interface adds to IBaseSettings an integer upload notification
 * mode and five notification flags.
 */
#pragma warning disable CA1040
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IDocumentNotificationsSettings : IBaseSettings
    {
        /// <summary>
        /// A plain int rather than an enum, so no type limits its values.
        /// </summary>
        int UploadingNotificationMode { get; set; }

        bool CheckOutNotification { get; set; }

        bool UploadStartNotification { get; set; }

        bool UploadInProgressNotification { get; set; }

        bool UploadSuccessfulNotification { get; set; }

        bool CheckInNotification { get; set; }
    }
}
#pragma warning restore

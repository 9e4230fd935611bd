/*
 * Pairs each of the five notification flags with an Is…SettingsEnabled query, and adds reload,
 * save and one migration call. It mirrors IDocumentNotificationsSettings but exposes no
 * UploadingNotificationMode property.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IDocumentNotificationsSettingsAdapter
    {
        void ReloadSettings();
        void SaveSettings();

        void MigrateUploadingNotificationModeRegistryValue();

        bool CheckOutNotification { get; set; }
        bool IsCheckOutNotificationSettingsEnabled();

        bool UploadStartNotification { get; set; }
        bool IsUploadStartNotificationSettingsEnabled();

        bool UploadInProgressNotification { get; set; }
        bool IsUploadInProgressNotificationSettingsEnabled();

        bool UploadSuccessfulNotification { get; set; }
        bool IsUploadSuccessfulNotificationSettingsEnabled();

        bool CheckInNotification { get; set; }
        bool IsCheckInNotificationSettingsEnabled();
    }
}

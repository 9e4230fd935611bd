/*
 * Exposes notification settings, with the document count behind a get and set method pair, its Min
 * and Max bounds as read-only properties, and separate ReloadSettings and SaveSettings calls.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface INotificationsSettingsAdapter
    {
        int UploadingNotificationMode { get; set; }

        int GetNotificationDocumentsNumber();

        void SetNotificationDocumentsNumber(int value);

        int MaxNotificationDocumentsNumber { get; }

        int MinNotificationDocumentsNumber { get; }

        bool IsNotificationDocumentsNumberSettingsEnabled();

        void ReloadSettings();

        void SaveSettings();
    }
}

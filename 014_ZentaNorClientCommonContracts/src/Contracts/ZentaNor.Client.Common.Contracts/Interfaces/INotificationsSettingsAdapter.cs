/*
 * Adapter contract over notification settings. It offers minimum and maximum bounds for the
 * document count, get and set methods for that count, Is...Enabled queries for several options,
 * and explicit ReloadSettings and SaveSettings calls. ShowZeroByteError is read-only here,
 * although INotificationsSettings lets it be set.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface INotificationsSettingsAdapter
    {
        int MaxNotificationDocumentsNumber { get; }
        int MinNotificationDocumentsNumber { get; }
        bool WarnIfNotOfficialVersion { get; set; }
        bool PinActivityCenterOnStartup { get; set; }
        bool ShowZeroByteError { get; }

        int GetNotificationDocumentsNumber();
        void SetNotificationDocumentsNumber(int value);
        bool IsNotificationDocumentsNumberSettingsEnabled();
        void ReloadSettings();
        void SaveSettings();
        bool IsWarnIfNotOfficialVersionSettingsEnabled();
        bool IsPinActivityCenterOnStartupSettingEnabled();
        bool IsCheckDisabledAddinsEnabled();
    }
}

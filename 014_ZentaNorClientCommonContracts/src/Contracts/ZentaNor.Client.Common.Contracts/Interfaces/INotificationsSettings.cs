/*
 * Settings contract that extends IBaseSettings with notification options. It holds a document
 * count, two enum-typed choices and four boolean flags. Every member has both a getter and a
 * setter.
 */
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface INotificationsSettings : IBaseSettings
    {
        int NotificationDocumentsNumber { get; set; }
        OfflineModeNotification OfflineModeNotification { get; set; }
        bool WarnIfNotOfficialVersion { get; set; }
        bool PinActivityCenterOnStartup { get; set; }
        bool CheckDisabledAddins { get; set; }
        bool ShowZeroByteError { get; set; }
        ImportFinishedNotificationType ImportFinishedNotificationType { get; set; }
    }
}

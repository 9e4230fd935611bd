/*
 * Read-write echoing settings on top of IBaseSettings: retention values, folder paths, the
 * TurnOnPDC and DisableManualOffline flags, and an optional default tab.
 */
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IEchoingSettings : IBaseSettings
    {
        int EchoRetention { get; set; }

        string EchoingFolderPath { get; set; }

        string DataBaseFolderPath { get; set; }

        string RootEchoFolderName { get; set; }

        int BackupRetention { get; set; }

        bool TurnOnPDC { get; set; }

        /// <summary>
        /// Nullable, so no default tab may be set.
        /// </summary>
        ActivityCenterTab? ActivityCenterDefaultTabSetting { get; set; }

        bool DisableManualOffline { get; set; }
    }
}

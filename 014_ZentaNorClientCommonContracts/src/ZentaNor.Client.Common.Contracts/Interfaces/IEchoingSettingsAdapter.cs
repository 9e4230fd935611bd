/*
 * Read-only view of echoing settings plus a Reload method. It omits DataBaseFolderPath and
 * DisableManualOffline, and names the tab property ActivityCenterDefaultTab.
 */
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IEchoingSettingsAdapter
    {
        int EchoRetention { get; }

        string EchoingFolderPath { get; }

        string RootEchoFolderName { get; }

        int BackupRetention { get; }

        bool TurnOnPDC { get; }

        ActivityCenterTab? ActivityCenterDefaultTab { get; }

        /// <summary>
        /// The only method; the properties have no setters.
        /// </summary>
        void Reload();
    }
}

/*
 * Wraps INavigationSettings and turns each stored string into a LocationNavigationSettings value
 * on every read, and back into a string with ToString on every write. Each write goes through
 * Write, which silently skips a locked setting and saves after every assignment. Setting several
 * properties therefore saves several times. GetNavigationSettingsModel reads all current values
 * into one new snapshot object.
 */
using System;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Dal
{
    // Where the open, save, attach and file dialogs start: the navigation settings of the user, kept as names of
    // LocationNavigationSettings; a setting an administrator locked (IsReadOnlySettings) is read but not written.
    public class NavigationSettingsAdapter
    {
        /// <summary>
        /// A freshly built NavigationSettings; its starting property values are the fallbacks Parse
        /// uses.
        /// </summary>
        private static readonly NavigationSettings Defaults = new NavigationSettings();

        private readonly INavigationSettings navigationSettings;

        public NavigationSettingsAdapter(INavigationSettings navigationSettings) => this.navigationSettings = navigationSettings;

        public LocationNavigationSettings WeppOpenNavigation
        {
            // Example: a stored value that is null, empty or not an enum name gives the default
            // for this location instead.
            get => Parse(navigationSettings.WEPPOpenNavigation, Defaults.WEPPOpenNavigation);
            // ToString writes the enum name, which Parse reads back on the next get.
            set => Write(nameof(INavigationSettings.WEPPOpenNavigation), () => navigationSettings.WEPPOpenNavigation = value.ToString());
        }

        public LocationNavigationSettings WeppSaveNavigation
        {
            get => Parse(navigationSettings.WEPPSaveNavigation, Defaults.WEPPSaveNavigation);
            set => Write(nameof(INavigationSettings.WEPPSaveNavigation), () => navigationSettings.WEPPSaveNavigation = value.ToString());
        }

        public LocationNavigationSettings OutlookAttachNavigation
        {
            get => Parse(navigationSettings.OutlookAttachNavigation, Defaults.OutlookAttachNavigation);
            set => Write(nameof(INavigationSettings.OutlookAttachNavigation), () => navigationSettings.OutlookAttachNavigation = value.ToString());
        }

        public LocationNavigationSettings OutlookSaveNavigation
        {
            get => Parse(navigationSettings.OutlookSaveNavigation, Defaults.OutlookSaveNavigation);
            set => Write(nameof(INavigationSettings.OutlookSaveNavigation), () => navigationSettings.OutlookSaveNavigation = value.ToString());
        }

        public LocationNavigationSettings OutlookSendAndFileNavigation
        {
            get => Parse(navigationSettings.OutlookSendAndFileNavigation, Defaults.OutlookSendAndFileNavigation);
            set => Write(nameof(INavigationSettings.OutlookSendAndFileNavigation), () => navigationSettings.OutlookSendAndFileNavigation = value.ToString());
        }

        public string WorkspacesNavigationCabinet
        {
            // A plain string, passed through with no parsing and no default.
            get => navigationSettings.WorkspacesNavigationCabinet;
            set => Write(nameof(INavigationSettings.WorkspacesNavigationCabinet), () => navigationSettings.WorkspacesNavigationCabinet = value);
        }

        /// <summary>
        /// Uses the same setting keys as Write, so what the UI enables matches what is actually
        /// saved.
        /// </summary>
        public bool IsWeppOpenNavigationLocationsEnabled => IsEnabled(nameof(INavigationSettings.WEPPOpenNavigation));

        public bool IsWeppSaveNavigationLocationsEnabled => IsEnabled(nameof(INavigationSettings.WEPPSaveNavigation));

        public bool IsOutlookAttachNavigationLocationsEnabled => IsEnabled(nameof(INavigationSettings.OutlookAttachNavigation));

        public bool IsOutlookSaveNavigationLocationsEnabled => IsEnabled(nameof(INavigationSettings.OutlookSaveNavigation));

        public bool IsOutlookSendAndFileEnabled => IsEnabled(nameof(INavigationSettings.OutlookSendAndFileNavigation));

        public bool IsWorkspacesNavigationCabinetEnabled => IsEnabled(nameof(INavigationSettings.WorkspacesNavigationCabinet));

        /// <summary>
        /// Getters are used here, so any value that fails to parse appears in the snapshot as its
        /// default.
        /// </summary>
        public NavigationSettings GetNavigationSettingsModel()
        {
            return new NavigationSettings
            {
                WEPPOpenNavigation = WeppOpenNavigation,
                WEPPSaveNavigation = WeppSaveNavigation,
                OutlookAttachNavigation = OutlookAttachNavigation,
                OutlookSaveNavigation = OutlookSaveNavigation,
                OutlookSendAndFileNavigation = OutlookSendAndFileNavigation,
                WorkspacesNavigationCabinet = WorkspacesNavigationCabinet,
                WorkspacesDefaultView = navigationSettings.WorkspacesDefaultViewSetting
            };
        }

        public void UpdateWorkspacesDefaultView(WorkspacesViewTypes workspaceViewType)
        {
            // Ignored, without notice, if the setting is locked.
            Write(nameof(INavigationSettings.WorkspacesDefaultViewSetting), () => navigationSettings.WorkspacesDefaultViewSetting = workspaceViewType);
        }

        private bool IsEnabled(string settingName) => !navigationSettings.IsReadOnlySettings(settingName);

        /// <summary>
        /// Returns without telling the caller when the setting is locked; otherwise it assigns the
        /// value and saves at once.
        /// </summary>
        private void Write(string settingName, Action write)
        {
            if (!IsEnabled(settingName))
                return;
            write();
            navigationSettings.Save();
        }

        private static LocationNavigationSettings Parse(string value, LocationNavigationSettings defaultValue)
        {
            // This TryParse overload is case-sensitive, so a name in a different case falls back
            // to the default.
            return Enum.TryParse(value, out LocationNavigationSettings setting) ? setting : defaultValue;
        }
    }
}

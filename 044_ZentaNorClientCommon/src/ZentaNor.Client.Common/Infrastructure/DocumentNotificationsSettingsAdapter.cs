/*
 * Exposes five document notification on/off flags over an IDocumentNotificationsSettings store and
 * can override them with a fixed set taken from the legacy "UploadingNotificationMode" value. The
 * constructor locks that set when the mode setting is read-only, the process cannot update the
 * LocalMachine application key, and the mode is 0, 1 or 2. While locked, getters report whether a
 * name is in the locked list, SaveSettings does nothing, migration is skipped and every
 * Is...Enabled check returns false. Otherwise getters and setters pass straight through to the
 * store. Migration turns a stored mode into separate per-notification registry values, first under
 * CurrentUser and then under LocalMachine, and then reloads the store.
 */
using Microsoft.Win32;
using ZentaNor.Client.Common.Contracts.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class DocumentNotificationsSettingsAdapter : IDocumentNotificationsSettingsAdapter
    {
        /// <summary>
        /// Application subkey used for every registry read, write, removal and permission check,
        /// relative to the hive passed in each call.
        /// </summary>
        private const string AppRegistryPath = "Software\\VelveDex\\ZentaNor";

        private readonly IDocumentNotificationsSettings documentNotificationsSettings;
        private readonly IRegistryAdapter registryAdapter;
        /// <summary>
        /// Stays null unless the constructor locks; when set, it fixes the getter results and
        /// blocks Save and migration.
        /// </summary>
        private readonly string[] lockedUploadingNotificationModeMapping;
        /// <summary>
        /// Computed once in the constructor; a later change in permissions is not picked up.
        /// </summary>
        private readonly bool hasPermissionsToChangeLocalMachineRegistryBranch;

        /// <summary>
        /// Maps a mode to the notifications it turns on: mode 0 enables check-in and check-out,
        /// mode 1 adds upload start and upload successful, and mode 2 adds upload in progress. The
        /// getters and the migration look these strings up by name, so they must match the property
        /// and registry value names. A mode outside 0 to 2 is ignored everywhere.
        /// </summary>
        private readonly Dictionary<int, string[]> uploadNotificationModesMapping = new Dictionary<int,string[]>
        {
            {0, new[] { "CheckInNotification", "CheckOutNotification"}},
            {1, new[] { "CheckInNotification", "CheckOutNotification", "UploadStartNotification", "UploadSuccessfulNotification"}},
            {2, new[] { "CheckInNotification", "CheckOutNotification", "UploadStartNotification", "UploadSuccessfulNotification", "UploadInProgressNotification"}}
        };

        public DocumentNotificationsSettingsAdapter(IDocumentNotificationsSettings documentNotificationsSettings, IRegistryAdapter registryAdapter)
        {
            this.documentNotificationsSettings = documentNotificationsSettings;
            this.registryAdapter = registryAdapter;
            this.hasPermissionsToChangeLocalMachineRegistryBranch = registryAdapter.CanUpdateKey(RegistryHive.LocalMachine, AppRegistryPath, false);

            // All three conditions must hold. For example, a read-only mode 1 without LocalMachine
            // write permission locks the list, so CheckOutNotification reads true and
            // UploadInProgressNotification reads false whatever the store holds.
            if (this.documentNotificationsSettings.IsReadOnlySettings("UploadingNotificationMode") && !this.hasPermissionsToChangeLocalMachineRegistryBranch && this.uploadNotificationModesMapping.ContainsKey(this.documentNotificationsSettings.UploadingNotificationMode))
            {
                this.lockedUploadingNotificationModeMapping = this.uploadNotificationModesMapping[this.documentNotificationsSettings.UploadingNotificationMode];
            }
        }

        #region Options

        public bool CheckOutNotification
        {
            get
            {
                // The same pattern is used by all five properties: the setter still writes to the
                // store while locked, but the getter keeps returning the locked answer and
                // SaveSettings skips persisting it.
                if (this.lockedUploadingNotificationModeMapping != null)
                {
                    return this.lockedUploadingNotificationModeMapping.Contains("CheckOutNotification");
                }
                return this.documentNotificationsSettings.CheckOutNotification;
            }
            set { this.documentNotificationsSettings.CheckOutNotification = value; }
        }
        
        public bool UploadStartNotification
        {
            get
            {
                if (this.lockedUploadingNotificationModeMapping != null)
                {
                    return this.lockedUploadingNotificationModeMapping.Contains("UploadStartNotification");
                }
                return this.documentNotificationsSettings.UploadStartNotification;
            }
            set { this.documentNotificationsSettings.UploadStartNotification = value; }
        }

        public bool UploadInProgressNotification
        {
            get
            {
                if (this.lockedUploadingNotificationModeMapping != null)
                {
                    return this.lockedUploadingNotificationModeMapping.Contains("UploadInProgressNotification");
                }
                return this.documentNotificationsSettings.UploadInProgressNotification;
            }
            set { this.documentNotificationsSettings.UploadInProgressNotification = value; }
        }

        public bool UploadSuccessfulNotification
        {
            get
            {
                if (this.lockedUploadingNotificationModeMapping != null)
                {
                    return this.lockedUploadingNotificationModeMapping.Contains("UploadSuccessfulNotification");
                }
                return this.documentNotificationsSettings.UploadSuccessfulNotification;
            }
            set { this.documentNotificationsSettings.UploadSuccessfulNotification = value; }
        }

        public bool CheckInNotification
        {
            get
            {
                if (this.lockedUploadingNotificationModeMapping != null)
                {
                    return this.lockedUploadingNotificationModeMapping.Contains("CheckInNotification");
                }
                return this.documentNotificationsSettings.CheckInNotification;
            }
            set { this.documentNotificationsSettings.CheckInNotification = value; }
        }
        #endregion

        #region Methods

        public void ReloadSettings()
        {
            // Rereads the store only; the lock decided in the constructor is not recomputed.
            this.documentNotificationsSettings.Reload();
        }

        public void SaveSettings()
        {
            // While locked, nothing is saved, so values set through the setters are not written.
            if (this.lockedUploadingNotificationModeMapping == null)
            {
                this.documentNotificationsSettings.Save();
            }
        }

        public void MigrateUploadingNotificationModeRegistryValue()
        {
            // CurrentUser runs before LocalMachine, and the reload afterwards makes the store
            // reflect the values just written.
            MigrateUploadingNotificationModeRegistryValue(RegistryHive.CurrentUser);
            MigrateUploadingNotificationModeRegistryValue(RegistryHive.LocalMachine);
            ReloadSettings();
        }

        private void MigrateUploadingNotificationModeRegistryValue(RegistryHive registryHive)
        {
            if (this.lockedUploadingNotificationModeMapping == null)
            {
                var existingUploadingNotificationModeSetting = GetUploadNotificationsMode(registryHive);
                // Values already present (compared case-insensitively) are left alone, so explicit
                // per-notification settings win over the mode. Example: mode 1 with
                // CheckInNotification already set writes CheckOut, UploadStart and
                // UploadSuccessful as true and UploadInProgress as false.
                if (existingUploadingNotificationModeSetting != null && this.uploadNotificationModesMapping.ContainsKey((int)existingUploadingNotificationModeSetting))
                {
                    var notificationsRegistryKey = registryAdapter.GetValueNames(registryHive, AppRegistryPath, false);
                    var uploadingNotificationModeRegistryKeys = this.uploadNotificationModesMapping[(int)existingUploadingNotificationModeSetting];

                    // Goes over the distinct union of all mode lists, which is the five
                    // notification names, so names outside the chosen mode are written as false.
                    foreach (var notificationRegistryKey in this.uploadNotificationModesMapping.SelectMany(i => i.Value).Distinct())
                    {
                        if (!notificationsRegistryKey.Any(i => string.Equals(i, notificationRegistryKey, System.StringComparison.OrdinalIgnoreCase)))
                        {
                            SetNotificationRegistryValue(registryHive, uploadingNotificationModeRegistryKeys, notificationRegistryKey);
                        }
                    }
                }
                // Removal runs even when the mode was missing or not 0 to 2. Under CurrentUser it
                // is always attempted, and under LocalMachine only with write permission.
                if (this.hasPermissionsToChangeLocalMachineRegistryBranch || registryHive != RegistryHive.LocalMachine)
                {
                    // If don't have permissions we just take that value into account while calculating notification settings
                    registryAdapter.RemoveValue(registryHive, AppRegistryPath, "UploadingNotificationMode", false);
                }
            }
        }

        /// <summary>
        /// Returns null when the value name is absent (case-insensitive match) or its text does not
        /// parse as an integer.
        /// </summary>
        private int? GetUploadNotificationsMode(RegistryHive registryHive)
        {
            var settingsKeyNames = registryAdapter.GetValueNames(registryHive, AppRegistryPath, false);

            if (settingsKeyNames.Any(i => string.Equals(i, "UploadingNotificationMode", System.StringComparison.OrdinalIgnoreCase)))
            {
                int value;
                if (int.TryParse(registryAdapter.GetValue(registryHive, AppRegistryPath, "UploadingNotificationMode", false), out value))
                {
                    return value;
                }
            }
            
            return null;
        }

        private void SetNotificationRegistryValue(RegistryHive registryHive, string[] uploadNotificationsModeMapping, string valueName)
        {
            // The written flag is true only when valueName is in the chosen mode's list.
            registryAdapter.SetKeyValue(registryHive, AppRegistryPath, valueName, uploadNotificationsModeMapping.Contains(valueName), false, true, false);
        }

        private bool GetNotificationSettingIsEnabledState(string registryValueName)
        {
            // A control is editable only when nothing is locked and that specific setting is not
            // read-only in the store.
            return this.lockedUploadingNotificationModeMapping == null && !this.documentNotificationsSettings.IsReadOnlySettings(registryValueName);
        }

        #endregion

        /// <summary>
        /// Each of the five checks uses GetNotificationSettingIsEnabledState with the matching
        /// setting name.
        /// </summary>
        public bool IsCheckOutNotificationSettingsEnabled()
        {
            return GetNotificationSettingIsEnabledState("CheckOutNotification");
        }

        public bool IsUploadStartNotificationSettingsEnabled()
        {
            return GetNotificationSettingIsEnabledState("UploadStartNotification");
        }

        public bool IsUploadInProgressNotificationSettingsEnabled()
        {
            return GetNotificationSettingIsEnabledState("UploadInProgressNotification");
        }

        public bool IsUploadSuccessfulNotificationSettingsEnabled()
        {
            return GetNotificationSettingIsEnabledState("UploadSuccessfulNotification");
        }

        public bool IsCheckInNotificationSettingsEnabled()
        {
            return GetNotificationSettingIsEnabledState("CheckInNotification");
        }
    }
}

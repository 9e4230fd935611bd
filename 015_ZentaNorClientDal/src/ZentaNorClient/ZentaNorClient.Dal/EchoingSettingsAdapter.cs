/*
 * Maps echoing preferences onto stamping and auto-update settings objects and migrates values that
 * were once kept in the settings repository. The conflict-dialog and default-behavior values are
 * read straight from IStampingSettings. They are written, followed by Save, only when that setting
 * is not read-only. The obsolete getters read the old repository value, copy it into the new
 * settings object, and delete the repository row. They then return the new setting. Any exception
 * during migration is swallowed, so the current setting is still returned.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using System;

namespace ZentaNor.Client.Dal
{
    public class EchoingSettingsAdapter : SettingsAdapterBase, IEchoingSettingsAdapter
    {
        /// <summary>
        /// Used to resolve a UnitOfWork for each repository operation.
        /// </summary>
        private readonly IUnityContainer container;
        private readonly IStampingSettings stampingSettings;
        private readonly IAutoUpdateSettings autoUpdateSettings;

        public EchoingSettingsAdapter(IUnityContainer container, IStampingSettings stampingSettings, IAutoUpdateSettings autoUpdateSettings)
            : base(container)
        {
            this.container = container;
            this.stampingSettings = stampingSettings;
            this.autoUpdateSettings = autoUpdateSettings;
        }

        private void RemoveSetting(string settingId, UnitOfWork uow)
        {
            // Deletes through the passed uow's repository but saves a separately resolved
            // scopedUow. Callers save uow again afterwards.
            using (var scopedUow = container.Resolve<UnitOfWork>())
            {
                uow.SettingsRepository.Delete(settingId);
                scopedUow.Save();
            }
        }

        public bool GetDontShowStampConflictDialog()
        {
            return stampingSettings.DontShowStampConflictDialog;
        }

        public void SetDontShowStampConflictDialog(bool value)
        {
            // Skips both the assignment and Save when the setting is marked read-only.
            if (!stampingSettings.IsReadOnlySettings(nameof(stampingSettings.DontShowStampConflictDialog)))
            {
                stampingSettings.DontShowStampConflictDialog = value;
                stampingSettings.Save();
            }
        }

        public void SetConflictDefaultBehavior(OnConflictBehavior? defaultBehavior)
        {
            if (!stampingSettings.IsReadOnlySettings(nameof(stampingSettings.OnConflictDefaultBehavior)))
            {
                stampingSettings.OnConflictDefaultBehaviorSetting = defaultBehavior;
                stampingSettings.Save();
            }
        }

        public OnConflictBehavior? GetOnConflictDefaultBehavior()
        {
            return stampingSettings.OnConflictDefaultBehaviorSetting;
        }

        [Obsolete("Use Common.Properties.Settings.Default.AutoUpdateEnabled. Preserved only for migrations.")]
        public bool GetAutoUpdate()
        {
            try
            {
                // Migration runs only when the stored value parses as a bool and the new setting
                // is writable. The old row is deleted before the value is copied over.
                var settingValue = GetSettingValue(nameof(autoUpdateSettings.AutoUpdateEnabled));
                if (bool.TryParse(settingValue, out bool oldSetting)
                    && !autoUpdateSettings.IsReadOnlySettings(nameof(autoUpdateSettings.AutoUpdateEnabled)))
                {
                    using (var uow = container.Resolve<UnitOfWork>())
                    {
                        RemoveSetting(nameof(autoUpdateSettings.AutoUpdateEnabled), uow);
                        uow.Save();
                    }

                    autoUpdateSettings.AutoUpdateEnabled = oldSetting;
                    autoUpdateSettings.Save();
                }
            }
            catch
            {
            }

            // Returned whether migration happened, was skipped or threw.
            return autoUpdateSettings.AutoUpdateEnabled;
        }

        [Obsolete("Use IAutoUpdateSettings.AutoUpdateEnabled. Preserved only for migrations.")]
        public void SaveAutoUpdate(bool autoUpdateEnabled)
        {
            using (var uow = container.Resolve<UnitOfWork>())
            {
                // Writes the value into the old repository as text, so true becomes "True", which
                // bool.TryParse in GetAutoUpdate accepts.
                UpdateSetting(nameof(autoUpdateSettings.AutoUpdateEnabled), autoUpdateEnabled.ToString(), uow);
                uow.Save();
            }
        }

        [Obsolete("Use IStampingSettings.StampingLocation. Preserved only for migrations.")]
        private void RemoveStampLocation()
        {
            using (var uow = container.Resolve<UnitOfWork>())
            {
                RemoveSetting(nameof(StampLocation), uow);
                uow.Save();
            }
        }

        [Obsolete("Use IStampingSettings.StampingLocation. Preserved only for migrations.")]
        public StampLocation GetStampLocation()
        {
            try
            {
                // An empty or missing stored value skips migration and leaves the new setting
                // unchanged.
                var settingValue = GetSettingValue(nameof(StampLocation));
                if (!string.IsNullOrEmpty(settingValue)
                    && !stampingSettings.IsReadOnlySettings(nameof(stampingSettings.StampingLocation)))
                {
                    // Enum.Parse throws on a name that is not a StampLocation member. The catch
                    // then runs before RemoveStampLocation, so the old row stays.
                    var oldSetting = (StampLocation)Enum.Parse(typeof(StampLocation), settingValue);
                    stampingSettings.StampingLocationSetting = oldSetting;
                    stampingSettings.Save();
                    RemoveStampLocation();
                }
            }
            catch
            {
            }

            // Returned whether migration happened, was skipped or threw.
            return stampingSettings.StampingLocationSetting;
        }
    }
}

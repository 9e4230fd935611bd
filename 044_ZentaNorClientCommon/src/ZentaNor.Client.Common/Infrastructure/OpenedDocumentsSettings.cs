/*
 * Reads opened-document check settings from the application Settings and validates them on every
 * get, falling back to the setting's default when a value is out of range. The three numeric
 * settings depend on one another: CheckInterval is bounded by the effective WarningThreshold,
 * which in turn is bounded by the effective CheckInThreshold. The constructor journals both the
 * stored and the effective value of each. Setters, Save and Reload pass straight to the settings
 * object without validation.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class OpenedDocumentsSettings : IOpenedDocumentsSettings
    {
        /// <summary>
        /// Lower bounds for the stored values; anything below them makes the getter fall back to
        /// the default.
        /// </summary>
        private const int MinCheckInterval = 15;
        private const int MinWarningThreshold = 1;
        private const int MinCheckInThreshold = 2;

        private readonly Properties.Settings settings;

        public OpenedDocumentsSettings()
        {
            this.settings = Properties.Settings.Default;
            // The getters are evaluated here, so the journal shows when a stored value was
            // replaced by a default.
            Contracts.Infrastructure.JournalHelper.AddSettingsRecord("Settings has been loaded",
                new List<JournalSettingValue>
                {
                    new JournalSettingValue
                    {
                        Name = "OpenedDocumentsCheckInterval",
                        OriginalValue = settings.OpenedDocumentsCheckInterval.ToString(),
                        AppliedValue = CheckInterval.ToString(),
                    },
                    new JournalSettingValue
                    {
                        Name = "OpenedDocumentsWarningThreshold",
                        OriginalValue = settings.OpenedDocumentsWarningThreshold.ToString(),
                        AppliedValue = WarningThreshold.ToString(),
                    },
                    new JournalSettingValue
                    {
                        Name = "OpenedDocumentsCheckInThreshold",
                        OriginalValue = settings.OpenedDocumentsCheckInThreshold.ToString(),
                        AppliedValue = CheckInThreshold.ToString(),
                    },
                });
        }

        #region Options

        public int CheckInterval
        {
            get
            {
                // Example: an effective WarningThreshold of 3 gives 3 * 24 * 60 = 4320, so stored
                // intervals from 15 to 4319 are used, while 10 or 4320 give the default.
                var checkIntervalDisablingValue = WarningThreshold * 24 * 60;

                return (settings.OpenedDocumentsCheckInterval < MinCheckInterval ||
                        settings.OpenedDocumentsCheckInterval >= checkIntervalDisablingValue)
                    ? int.Parse(this.settings.GetDefaultValue("OpenedDocumentsCheckInterval").ToString())
                    : settings.OpenedDocumentsCheckInterval;
            }
            // The raw value is stored as is; the checks apply only when it is read back.
            set{ this.settings.OpenedDocumentsCheckInterval = value;}
        }

        public int WarningThreshold
        {
            get
            {
                // Compared against the effective CheckInThreshold, not the stored one. Example:
                // with CheckInThreshold 5, values 1 to 4 are used, and 0 or 5 give the default.
                // The default itself is not checked against these bounds.
                return (settings.OpenedDocumentsWarningThreshold < MinWarningThreshold ||
                        settings.OpenedDocumentsWarningThreshold >= CheckInThreshold)
                    ? int.Parse(this.settings.GetDefaultValue("OpenedDocumentsWarningThreshold").ToString())
                    : settings.OpenedDocumentsWarningThreshold;
            }
            set{ this.settings.OpenedDocumentsWarningThreshold = value;}
        }

        public int CheckInThreshold
        {
            get
            {
                // Only a lower bound applies: a stored 1 gives the default, while 2 or more is
                // used as stored.
                return (settings.OpenedDocumentsCheckInThreshold < MinCheckInThreshold)
                    ? int.Parse(this.settings.GetDefaultValue("OpenedDocumentsCheckInThreshold").ToString())
                    : settings.OpenedDocumentsCheckInThreshold;
            }
            set{ this.settings.OpenedDocumentsCheckInThreshold = value;}
        }

        public bool OpenedDocumentsWarningEnabled 
        { 
            get { return this.settings.OpenedDocumentsWarningEnabled; }
            set {this.settings.OpenedDocumentsWarningEnabled = value; } 
        } 

        public bool IsReadOnlySettings(string settingName)
        {
            return this.settings.IsReadOnlySettings(settingName);
        }

        public object GetDefaultValue(string settingName)
        {
            return this.settings.GetDefaultValue(settingName);
        }
        #endregion

        #region IOpenedDocumentsSettings methods

        public void Reload()
        {
            this.settings.Reload();
        }

        public void Save()
        {
            this.settings.Save();
        }

        #endregion
    }
}

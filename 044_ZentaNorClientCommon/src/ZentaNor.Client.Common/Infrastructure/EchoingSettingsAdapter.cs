/*
 * Exposes echoing settings as read-only values from IEchoingSettings. On every read, the two
 * retention values are checked and any out-of-range value is replaced with the store's default;
 * the other properties pass through unchanged.
 */
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class EchoingSettingsAdapter : IEchoingSettingsAdapter
    {
        /// <summary>
        /// Lower bounds: echo retention may be zero, but backup retention must be at least five.
        /// </summary>
        private const int MinEchoRetentionValue = 0;
        private const int MinBackupRetentionValue = 5;

        private readonly IEchoingSettings echoingSettings;

        public EchoingSettingsAdapter(IEchoingSettings echoingSettings)
        {
            this.echoingSettings = echoingSettings;
        }

        public int EchoRetention
        {
            get
            {
                var echoRetention = this.echoingSettings.EchoRetention;
                // Only a negative value falls back to the default, so zero is used as stored. The
                // default is parsed from its string form and is not range-checked.
                return echoRetention >= MinEchoRetentionValue
                    ? echoRetention
                    : int.Parse(this.echoingSettings.GetDefaultValue("EchoRetention").ToString());
            }
        }

        public string EchoingFolderPath
        {
            get { return this.echoingSettings.EchoingFolderPath;}
        }

        public string RootEchoFolderName
        {
            get { return this.echoingSettings.RootEchoFolderName;}
        }

        public int BackupRetention
        {
            get
            {
                var backupRetention = this.echoingSettings.BackupRetention;
                // Example: a stored 3 yields the parsed default, while 5 or more is returned as
                // stored.
                return backupRetention >= MinBackupRetentionValue
                    ? backupRetention
                    : int.Parse(this.echoingSettings.GetDefaultValue("BackupRetention").ToString());
            }
        }

        public bool TurnOnPDC
        {
            get { return this.echoingSettings.TurnOnPDC; }
        }

        public ActivityCenterTab? ActivityCenterDefaultTab
        {
            get { return this.echoingSettings.ActivityCenterDefaultTabSetting; }
        }

        public void Reload()
        {
            this.echoingSettings.Reload();
        }
    }
}

using System;
using System.Configuration;
using System.Globalization;

namespace ZentaNor.LDService.SyncService.Jobs
{
    /// <summary>
    /// Job settings that the application configuration (appSettings) may set.
    /// </summary>
    internal sealed class JobsPropertiesConfig
    {
        public static JobsPropertiesConfig Instance { get; } = new JobsPropertiesConfig();

        public Setting<int> SynchronizeRepositoryGroupJobMaxItemCount { get; } = new Setting<int>(nameof(SynchronizeRepositoryGroupJobMaxItemCount));

        internal sealed class Setting<T> where T : struct
        {
            private readonly string key;

            public Setting(string key)
            {
                this.key = key;
            }

            /// <summary>The configured value, or null when the configuration does not set it.</summary>
            public T? MapIfSet()
            {
                var value = ConfigurationManager.AppSettings[key];
                return string.IsNullOrWhiteSpace(value) ? (T?)null : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
        }
    }
}

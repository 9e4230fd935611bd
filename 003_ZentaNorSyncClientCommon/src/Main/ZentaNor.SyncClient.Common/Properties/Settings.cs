// The settings of ndSync (Visual Studio's Settings.settings class, written out by hand): the keys that the sync client
// and the settings interfaces it is registered as read, with their defaults. A value that the administrator writes under
// HKLM\Software\VelveDex\ZentaNor\ndSync wins over the user's and makes the setting read-only.
using System.ComponentModel;
using System.Configuration;
using Microsoft.Win32;
using ZentaNor.Checksum.Enumerations;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.Rest.Contracts;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Properties
{
    /// <summary>
    /// Points at the key opened under HKEY_LOCAL_MACHINE by GetLockedValue. A value named like a
    /// setting in that key overrides the setting.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase,
        IProxySettings, IHostSettings, ILoggingSettings, IWasLaunchedSettings, ICustomLoginSettings, IAutoUpdateSettings,
        ICircuitBreakerSettings, IShowUnsyncedLocalContentSettings, IDocumentUploaderConfiguration,
        IParallelExecutorConfiguration, IParallelExecutorFactoryConfiguration
    {
        private const string AppRegistryPath = "Software\\VelveDex\\ZentaNor\\ndSync";

        /// <summary>
        /// The single shared instance. It is marked synchronized so that its accessors take a lock.
        /// The cast relies on Synchronized handing back the same object it was given.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Any value under the setting's name counts as a lock, whatever its type or content. The
        /// key is opened again on every call, so a value the administrator adds or removes is seen
        /// on the next check without a restart.
        /// </summary>
        public bool IsReadOnlySettings(string settingName)
        {
            return GetLockedValue(settingName) != null;
        }

        /// <summary>
        /// Gives the text of the DefaultSettingValue attribute, not a typed value. For example,
        /// ShowInternalHosts yields the string "False", not a bool. An unknown name yields null.
        /// </summary>
        public object GetDefaultValue(string settingName)
        {
            return Properties[settingName]?.DefaultValue;
        }

        /// <summary>
        /// Every typed property below reads and writes through this indexer, so the registry lock
        /// covers all of them, application-scoped ones included.
        /// </summary>
        public override object this[string propertyName]
        {
            get
            {
                var lockedValue = GetLockedValue(propertyName);
                if (lockedValue == null)
                {
                    // With no lock, the value comes from the user's or the application's
                    // configuration, or else from the attribute default.
                    return base[propertyName];
                }

                // The registry value is turned into text and parsed by the invariant-culture
                // converter of the setting's type. A DWORD 5 for ProxyPort becomes "5" and then 5,
                // and a string "Manual" for an enum setting is parsed by name. Text the converter
                // cannot parse throws from the getter.
                var type = Properties[propertyName].PropertyType;
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(lockedValue.ToString());
            }
            // Writes always go to the base store, even for a locked setting. While the lock
            // exists, the getter keeps returning the registry value instead of the written one.
            set { base[propertyName] = value; }
        }

        /// <summary>
        /// Opens the key for reading and disposes it before returning. When the key is absent,
        /// OpenSubKey gives null, so the result is null and the setting counts as unlocked.
        /// </summary>
        private static object GetLockedValue(string settingName)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(AppRegistryPath))
            {
                return key?.GetValue(settingName);
            }
        }

        /// <summary>
        /// User-scoped settings are kept per Windows user and persist only once the settings object
        /// is saved. Until then, the attribute text is parsed into the property's type on first
        /// read.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"vault.velvedex.example")]
        public string Host
        {
            get { return (string)this[nameof(Host)]; }
            set { this[nameof(Host)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool ShowInternalHosts
        {
            get { return (bool)this[nameof(ShowInternalHosts)]; }
            set { this[nameof(ShowInternalHosts)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"ZentaNor\ndSync\Logs")]
        public string LogFolderName
        {
            get { return (string)this[nameof(LogFolderName)]; }
            set { this[nameof(LogFolderName)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool WasLaunched
        {
            get { return (bool)this[nameof(WasLaunched)]; }
            set { this[nameof(WasLaunched)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool ShowLoginOnStartup
        {
            get { return (bool)this[nameof(ShowLoginOnStartup)]; }
            set { this[nameof(ShowLoginOnStartup)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"")]
        public string LoginRepoID
        {
            get { return (string)this[nameof(LoginRepoID)]; }
            set { this[nameof(LoginRepoID)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool StoreRefreshToken
        {
            get { return (bool)this[nameof(StoreRefreshToken)]; }
            set { this[nameof(StoreRefreshToken)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool LowMemoryUsageMode
        {
            get { return (bool)this[nameof(LowMemoryUsageMode)]; }
            set { this[nameof(LowMemoryUsageMode)] = value; }
        }

        /// <summary>
        /// Enum defaults such as this one are parsed by member name, so renaming an enum member
        /// breaks the default.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"DefaultBrowser")]
        public AuthorizationMethod AuthorizationMethod
        {
            get { return (AuthorizationMethod)this[nameof(AuthorizationMethod)]; }
            set { this[nameof(AuthorizationMethod)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool OpenBrowserAutomatically
        {
            get { return (bool)this[nameof(OpenBrowserAutomatically)]; }
            set { this[nameof(OpenBrowserAutomatically)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool AutoUpdateEnabled
        {
            get { return (bool)this[nameof(AutoUpdateEnabled)]; }
            set { this[nameof(AutoUpdateEnabled)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool PromptForAutomaticUpdates
        {
            get { return (bool)this[nameof(PromptForAutomaticUpdates)]; }
            set { this[nameof(PromptForAutomaticUpdates)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool AlternativeUpdateUrlEnabled
        {
            get { return (bool)this[nameof(AlternativeUpdateUrlEnabled)]; }
            set { this[nameof(AlternativeUpdateUrlEnabled)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"")]
        public string AlternativeUpdateUrl
        {
            get { return (string)this[nameof(AlternativeUpdateUrl)]; }
            set { this[nameof(AlternativeUpdateUrl)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"True")]
        public bool CircuitBreakerEnabled
        {
            get { return (bool)this[nameof(CircuitBreakerEnabled)]; }
            set { this[nameof(CircuitBreakerEnabled)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"10")]
        public int CircuitBreakerActivities
        {
            get { return (int)this[nameof(CircuitBreakerActivities)]; }
            set { this[nameof(CircuitBreakerActivities)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"1")]
        public int CircuitBreakerMinutes
        {
            get { return (int)this[nameof(CircuitBreakerMinutes)]; }
            set { this[nameof(CircuitBreakerMinutes)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"False")]
        public bool ShowUnsyncedLocalContentEnabled
        {
            get { return (bool)this[nameof(ShowUnsyncedLocalContentEnabled)]; }
            set { this[nameof(ShowUnsyncedLocalContentEnabled)] = value; }
        }

        /// <summary>
        /// The default is parsed by name into ProxyOptions. ProxyHost and ProxyPort below start
        /// empty and 0.
        /// </summary>
        [UserScopedSetting][DefaultSettingValue(@"Automatic")]
        public ProxyOptions ProxyOptionSetting
        {
            get { return (ProxyOptions)this[nameof(ProxyOptionSetting)]; }
            set { this[nameof(ProxyOptionSetting)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"")]
        public string ProxyHost
        {
            get { return (string)this[nameof(ProxyHost)]; }
            set { this[nameof(ProxyHost)] = value; }
        }

        [UserScopedSetting][DefaultSettingValue(@"0")]
        public int ProxyPort
        {
            get { return (int)this[nameof(ProxyPort)]; }
            set { this[nameof(ProxyPort)] = value; }
        }

        /// <summary>
        /// Application-scoped settings expose only a getter here, and ApplicationSettingsBase keeps
        /// them read-only at run time. An administrator's registry value can still override them.
        /// </summary>
        [ApplicationScopedSetting][DefaultSettingValue(@"8388608")]
        public long PartSize
        {
            get { return (long)this[nameof(PartSize)]; }
        }

        /// <summary>
        /// Parsed by name into ChecksumAlgorithm, like ChecksumOutputFormat below.
        /// </summary>
        [ApplicationScopedSetting][DefaultSettingValue(@"SHA256")]
        public ChecksumAlgorithm ChecksumAlgorithm
        {
            get { return (ChecksumAlgorithm)this[nameof(ChecksumAlgorithm)]; }
        }

        [ApplicationScopedSetting][DefaultSettingValue(@"Base64")]
        public OutputStringFormat ChecksumOutputFormat
        {
            get { return (OutputStringFormat)this[nameof(ChecksumOutputFormat)]; }
        }

        /// <summary>
        /// Stored as a long, like PartSize. The registry override is therefore parsed with the
        /// Int64 converter.
        /// </summary>
        [ApplicationScopedSetting][DefaultSettingValue(@"104857600")]
        public long MultipartUploadMinDocSize
        {
            get { return (long)this[nameof(MultipartUploadMinDocSize)]; }
        }

        /// <summary>
        /// Parsed with the Int32 converter. A registry value outside the int range throws when
        /// read.
        /// </summary>
        [ApplicationScopedSetting][DefaultSettingValue(@"4")]
        public int MaxThreads
        {
            get { return (int)this[nameof(MaxThreads)]; }
        }

        [ApplicationScopedSetting][DefaultSettingValue(@"False")]
        public bool UseSingleExecutor
        {
            get { return (bool)this[nameof(UseSingleExecutor)]; }
        }
    }
}

// The settings of the client host renviDex (Visual Studio's Settings.settings class, written out by hand): the keys that
// the host's modules read, with their defaults.
using System.Configuration;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Extensibility;
using ZentaNor.DocumentUploader.Contracts.Interfaces;

namespace ZentaNor.Client.Properties
{
    public sealed class Settings : ApplicationSettingsBase, IProcessesSettings, IFolderCleaningSettings, IDataBasePasswordSettings,
        IParallelExecutorConfiguration, IParallelExecutorFactoryConfiguration
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>How often, in milliseconds, the echoing looks for documents that were closed.</summary>
        [UserScopedSetting][DefaultSettingValue(@"5000")]
        public int ClosedFilesCheckInterval
        {
            get { return (int)this[nameof(ClosedFilesCheckInterval)]; }
            set { this[nameof(ClosedFilesCheckInterval)] = value; }
        }

        /// <summary>How often, in seconds, the echo, backup and attachment folders are cleaned of expired files.</summary>
        [UserScopedSetting][DefaultSettingValue(@"3600")]
        public int ExpirationCheckInterval
        {
            get { return (int)this[nameof(ExpirationCheckInterval)]; }
            set { this[nameof(ExpirationCheckInterval)] = value; }
        }

        /// <summary>The processes that the host injects into; none unless the administrator names them.</summary>
        [UserScopedSetting]
        public ProcessInfoCollection InjectProcesses
        {
            get { return (ProcessInfoCollection)this[nameof(InjectProcesses)] ?? new ProcessInfoCollection(); }
            set { this[nameof(InjectProcesses)] = value; }
        }

        /// <summary>The password of the client's local database.</summary>
        [ApplicationScopedSetting][DefaultSettingValue(@"renviDex-local-store")]
        public string DataBaseProtectionPassword
        {
            get { return (string)this[nameof(DataBaseProtectionPassword)]; }
        }

        /// <summary>The ZentaNor hosts the client signs in to, each with its OAuth client; the configuration file names them.</summary>
        [ApplicationScopedSetting]
        public HostInfoCollection Hosts
        {
            get { return (HostInfoCollection)this[nameof(Hosts)] ?? new HostInfoCollection(); }
        }

        /// <summary>How long, in minutes, the user's information read from the server is kept in the local database.</summary>
        [ApplicationScopedSetting][DefaultSettingValue(@"60")]
        public int UserCacheLifeTime
        {
            get { return (int)this[nameof(UserCacheLifeTime)]; }
        }

        /// <summary>How many parts of a multipart upload are sent at once.</summary>
        [ApplicationScopedSetting][DefaultSettingValue(@"4")]
        public int MaxThreads
        {
            get { return (int)this[nameof(MaxThreads)]; }
        }

        /// <summary>Whether all multipart uploads share one executor.</summary>
        [ApplicationScopedSetting][DefaultSettingValue(@"False")]
        public bool UseSingleExecutor
        {
            get { return (bool)this[nameof(UseSingleExecutor)]; }
        }
    }
}

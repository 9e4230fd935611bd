namespace ZentaNor.Client.Common.Interfaces
{
    using System;

    using ZentaNor.Client.Common.Infrastructure;

    /// <summary>
    /// Describes manager interface for applying new addin version to current installation.
    /// </summary>
    public interface IAutoUpdateManager
    {
        /// <summary>
        /// Initializes auto update manager.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Gets value indicating whether there is a new version of addin to install.
        /// </summary>
        bool HasNewVersion();

        /// <summary>
        /// Gets current state of update manager. <see cref="AutoUpdateState"/>
        /// </summary>
        AutoUpdateState State { get; }

        /// <summary>
        /// Gets value representing version of addin installed.
        /// </summary>
        Version InstalledVersion { get; }

        /// <summary>
        /// Tells whether the user should be told about a new version. It is kept apart from
        /// HasNewVersion.
        /// </summary>
        bool ShowNewVersionAvailableNotification { get; }

        /// <summary>
        /// Begins fetching and installing the new version. Progress is read through State.
        /// </summary>
        void StartDownloadAndInstall();
    }
}

using System;
using System.Linq;
using System.Windows;
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Rest.Contracts;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Common.Properties;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    /// <summary>
    ///     The main task of this component is to keep the SynClient actual, by checking for newer packages from Server.
    ///     If there are some, all data sync processes will be temporarily stopped, the new build will be downloaded and after the
    ///     installation completion the process of syncing will be restarted.
    /// </summary>
    public class MilaRixAutoUpdateManager : AutoUpdateManagerBase
    {
        /// <summary>
        /// Must match the Id of the package entry returned by the server.
        /// </summary>
        private const string AppId = "milaRix-Windows";
        private readonly IAutoUpdateSettings autoUpdateSettings;
        private readonly AbstractEntity.IEnvironmentHelper environmentHelper;
        private readonly IDialogFactory dialogFactory;

        public MilaRixAutoUpdateManager(
            IExceptionLogger exceptionLogger,
            IEventStream globalEvents,
            IAssemblyVersionProvider assemblyVersionHelper,
            IProxySettings proxySettings,
            IThreadingTimer checkTimer,
            ITaskFactoryHelper taskFactoryHelper,
            IInstallerAdapter installerAdapter,
            IAutoUpdateSettings autoUpdateSettings, 
            AbstractEntity.IEnvironmentHelper environmentHelper, 
            IDialogFactory dialogFactory) : base(exceptionLogger, 
                globalEvents,
                assemblyVersionHelper,
                proxySettings, 
                checkTimer,
                taskFactoryHelper, 
                installerAdapter)
        {
            this.autoUpdateSettings = autoUpdateSettings;
            this.environmentHelper = environmentHelper;
            this.dialogFactory = dialogFactory;
        }

        /// <summary>
        ///     Indicates whether the auto-update is enabled.
        /// </summary>
        protected override bool IsAutoUpdateEnabled => autoUpdateSettings.AutoUpdateEnabled;

        /// <summary>
        ///     Indicates whether the auto-update directed to the alternative url for testing purposes.
        /// </summary>
        protected override bool IsAlternativeUpdateUrlEnabled => environmentHelper.IsAlternativeUpdateUrlEnabled();

        /// <summary>
        ///     Gets the alternative url used for auto-update.
        /// </summary>
        protected override string AlternativeUpdateUrl => environmentHelper.AlternativeUpdateUrl();

        /// <summary>
        /// Is installation for all users (requires elevation)
        /// </summary>
        protected override bool IsAllUsersInstallation => true;

        /// <summary>
        /// gets a value where new version available notification can be disabled completely.
        /// This can be used in tests to avoid unexpected message boxes.
        /// </summary>
        public override bool ShowNewVersionAvailableNotification => autoUpdateSettings.AutoUpdateEnabled && autoUpdateSettings.PromptForAutomaticUpdates;

        protected override InstallerPackageInfo GetInstallerPackageInfo()
        {
            // Returns null when the server lists no package with this id. SingleOrDefault throws
            // if the id appears more than once.
            return GetNewInstallerPackageAdapter().GetVersions().SingleOrDefault(info => info.Id == AppId);
        }

        /// <summary>
        /// Updates the download failed.
        /// </summary>
        /// <param name="exception">The exception.</param>
        protected override void UpdateDownloadFailed(Exception exception, InstallerPackageInfo installerPackageInfo)
        {
            // Base handling runs first, and only then is the user shown the error box.
            base.UpdateDownloadFailed(exception, installerPackageInfo);
            dialogFactory.ShowMessageBox(
                Resources.AutoUpdateDownloadFailedMessage,
                Resources.NdSyncCaption, 
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.None,
                false);
        }
    }
}

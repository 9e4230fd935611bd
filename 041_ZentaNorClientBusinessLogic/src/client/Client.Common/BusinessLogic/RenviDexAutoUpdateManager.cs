/*
 * Adapts the base update manager to one application. Its switches come from the auto-update
 * settings and the environment helper. It picks the package entry by id, preferring the new id
 * over the old one, and decides once, at construction, whether installs are per-machine. When a
 * download fails, it also shows an error message to the user.
 */
using System;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Rest.Contracts;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.BusinessLogic
{
    public class RenviDexAutoUpdateManager: AutoUpdateManagerBase
    {
        private const string OldAppId = "renviDex";
        private const string NewAppId = "renviDex.new";

        private readonly IAutoUpdateSettings autoUpdateSettings;
        private readonly IMessageProvider messageProvider;
        private readonly IEnvironmentHelper environmentHelper;

        public RenviDexAutoUpdateManager(IExceptionLogger exceptionLogger, IEventStream globalEvents, IAssemblyVersionProvider assemblyVersionHelper, IProxySettings proxySettings,
            IThreadingTimer checkTimer, ITaskFactoryHelper taskFactoryHelper, IInstallerAdapter installerAdapter, IAutoUpdateSettings autoUpdateSettings,
            IMessageProvider messageProvider, IEnvironmentHelper environmentHelper)
            :base(exceptionLogger, globalEvents, assemblyVersionHelper, proxySettings, checkTimer, taskFactoryHelper, installerAdapter)
        {
            this.autoUpdateSettings = autoUpdateSettings;
            this.messageProvider = messageProvider;
            this.environmentHelper = environmentHelper;

            // The presence check gets an empty callback, and its result is fixed for the manager's
            // lifetime.
            var renviDexInstalationPresenceChecker = new RenviDexInstallationPresenceChecker(s => { });
            IsAllUsersInstallation = renviDexInstalationPresenceChecker.IsRenviDexInstalledForAllUsers();
        }

        /// <summary>
        /// A notification requires both auto-update and the prompt setting to be on.
        /// </summary>
        public override bool ShowNewVersionAvailableNotification => autoUpdateSettings.AutoUpdateEnabled && autoUpdateSettings.PromptForAutomaticUpdates;

        protected override bool IsAlternativeUpdateUrlEnabled => environmentHelper.IsAlternativeUpdateUrlEnabled;
        protected override string AlternativeUpdateUrl => environmentHelper.AlternativeUpdateUrl;

        protected override bool IsAllUsersInstallation { get; }

        protected override bool IsAutoUpdateEnabled => autoUpdateSettings.AutoUpdateEnabled;

        protected override InstallerPackageInfo GetInstallerPackageInfo()
        {
            // SingleOrDefault throws if two entries share an id; the caller turns that into
            // CheckError or a download failure. With neither id present the result is null, which
            // the base maps to NoNewVersion.
            var all = GetNewInstallerPackageAdapter().GetVersions();
            return all.SingleOrDefault(info => info.Id == NewAppId) ?? all.SingleOrDefault(info => info.Id == OldAppId);
        }

        protected override void UpdateDownloadFailed(Exception exception, InstallerPackageInfo installerPackageInfo)
        {
            base.UpdateDownloadFailed(exception, installerPackageInfo);

            // Runs after the base has logged the error and updated State.
            messageProvider.ShowError(Resources.CheckAutoUpdateReturnedError, false, false);
        }
    }
}

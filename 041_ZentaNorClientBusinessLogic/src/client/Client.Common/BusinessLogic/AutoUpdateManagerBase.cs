/*
 * Runs a periodic update check and an on-demand download and install, sharing one mutable State.
 * Initialize stores the endpoint, folder and timing values, and Launch then arms the timer. Each
 * tick, or a call to HasNewVersion, fetches package info from the subclass and compares its
 * version with the running assembly's version. StartDownloadAndInstall hands off to a long-running
 * task that downloads through the installer adapter and starts the installer, whose exit handler
 * sets the final State. Listeners learn the outcome of each step from AutoUpdateStatusMessage
 * pushes on the global event stream rather than from return values.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Rest.Contracts;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Infrastructure;
using IInstallerPackageAdapter = ZentaNor.Rest.Infrastructure.IInstallerPackageAdapter;
using InstallerPackageAdapter = ZentaNor.Rest.Infrastructure.InstallerPackageAdapter;
using ProxySettings = ZentaNor.Rest.Infrastructure.Proxy.ProxySettings;
using AutoUpdateState = ZentaNor.Client.Common.Contracts.Enums.AutoUpdateState;

namespace ZentaNor.Client.BusinessLogic
{
    public abstract class AutoUpdateManagerBase: IAutoUpdateManager
    {
        /// <summary>
        /// Passed to the timer as both due time and period when auto-update is off.
        /// </summary>
        private const int Disabled = -1;

        private readonly IExceptionLogger exceptionLogger;
        private readonly IEventStream globalEvents;
        private readonly IProxySettings proxySettings;
        private readonly IThreadingTimer checkTimer;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IInstallerAdapter installerAdapter;

        private string installerVersionUrl;
        private string downloadFolder;
        private int checkDelay;
        private int checkInterval;
        private string installerVersionHost;

        protected AutoUpdateManagerBase(IExceptionLogger exceptionLogger, IEventStream globalEvents, IAssemblyVersionProvider assemblyVersionHelper,
            IProxySettings proxySettings, IThreadingTimer checkTimer, ITaskFactoryHelper taskFactoryHelper, IInstallerAdapter installerAdapter)
        {
            this.exceptionLogger = exceptionLogger;
            this.globalEvents = globalEvents;
            this.proxySettings = proxySettings;
            this.checkTimer = checkTimer;
            // Subscribed here, before Launch, so TimerTick receives ticks as soon as Launch arms
            // the timer.
            this.checkTimer.CallBack += TimerTick;
            this.taskFactoryHelper = taskFactoryHelper;
            this.installerAdapter = installerAdapter;

            // Version.Parse throws on a malformed string, so construction fails if the assembly
            // version cannot be parsed. This value is the baseline that every server version is
            // compared against.
            InstalledVersion = Version.Parse(assemblyVersionHelper.GetAssemblyVersion());
        }

        #region IAutoUpdateManager Members

        public AutoUpdateState State { get; protected set; }

        public Version InstalledVersion { get; }

        /// <summary>
        /// Must run before Launch and before any download. checkDelay is later read as seconds and
        /// checkInterval as minutes, so 30 and 60 give a first check after 30 seconds and then one
        /// every hour.
        /// </summary>
        public void Initialize(string installerVersionHost, string installerVersionUrl, string downloadFolder, int checkDelay, int checkInterval)
        {
            this.installerVersionHost = installerVersionHost;
            this.installerVersionUrl = installerVersionUrl;
            this.downloadFolder = downloadFolder;
            this.checkDelay = checkDelay;
            this.checkInterval = checkInterval;
        }

        public void Launch()
        {
            if(IsAutoUpdateEnabled)
            {
                checkTimer.Change(TimeSpan.FromSeconds(checkDelay), TimeSpan.FromMinutes(checkInterval));
                // NoNewVersion is what lets the first tick pass TimerTick's state gate; when
                // auto-update is disabled, State keeps whatever value it had.
                State = AutoUpdateState.NoNewVersion;
            }
            else
            {
                checkTimer.Change(Disabled, Disabled);
            }

            // Pushed in both branches, without a notification, so listeners learn the starting
            // state.
            globalEvents.Push(new AutoUpdateStatusMessage
            {
                ShowNotification = false,
                State = State,
            });
        }

        protected abstract bool IsAutoUpdateEnabled { get; }

        protected abstract bool IsAlternativeUpdateUrlEnabled { get; }

        protected abstract string AlternativeUpdateUrl { get; }

        protected abstract bool IsAllUsersInstallation { get; }

        /// <summary>
        /// Uses the Initialize values unless an alternative URL is enabled. In that case new Uri
        /// throws on a relative or malformed string, Authority keeps any port, and PathAndQuery
        /// keeps the query string; the scheme is dropped.
        /// </summary>
        public virtual IInstallerPackageAdapter GetNewInstallerPackageAdapter()
        {
            var host = installerVersionHost;
            var url = installerVersionUrl;


            if (IsAlternativeUpdateUrlEnabled)
            {
                var uri = new Uri(AlternativeUpdateUrl);

                host = uri.Authority;
                url = uri.PathAndQuery;
            }

            // Built on every call, so a change to the proxy settings applies to the next request.
            var proxy = ProxySettings.GetWebProxyFromSettings(ProxyHelper.ConvertProxySettings(proxySettings));

            return new InstallerPackageAdapter(url, host, proxy);
        }

        /// <summary>
        /// Runs a synchronous check on the caller's thread, but only from NoNewVersion or
        /// CheckError. In Downloading or NewVersionAvailable it just reports the cached State.
        /// </summary>
        public bool HasNewVersion()
        {
            if(State == AutoUpdateState.NoNewVersion || State == AutoUpdateState.CheckError)
            {
                CheckNewVersion();
            }

            globalEvents.Push(new AutoUpdateStatusMessage
            {
                ShowNotification = false,
                State = State,
            });

            return State == AutoUpdateState.NewVersionAvailable;
        }

        public void StartDownloadAndInstall()
        {
            // Only NewVersionAvailable may start a download, so a repeated call made while
            // Downloading returns here.
            if(State != AutoUpdateState.NewVersionAvailable)
            {
                return;
            }

            // Set before the task starts; this makes the state gates in TimerTick and
            // HasNewVersion skip checks while the download runs.
            State = AutoUpdateState.Downloading;
            globalEvents.Push(new AutoUpdateStatusMessage
            {
                ShowNotification = true,
                State = State,
            });

            // LongRunning because the download and the installer start block for their whole
            // duration.
            taskFactoryHelper.StartNew(DownloadAndInstall, TaskCreationOptions.LongRunning);
        }

        public abstract bool ShowNewVersionAvailableNotification { get; }

        #endregion

        protected abstract InstallerPackageInfo GetInstallerPackageInfo();

        /// <summary>
        /// With no package info, State falls back to NewVersionAvailable so a retry is still
        /// allowed. Otherwise State is recomputed from the info that was fetched before the
        /// failure.
        /// </summary>
        protected virtual void UpdateDownloadFailed(Exception exception, InstallerPackageInfo installerPackageInfo)
        {
            exceptionLogger.Log(exception, true, false);

            State = installerPackageInfo == null
                ? AutoUpdateState.NewVersionAvailable
                : CheckNewVersionFromPackageInfo(installerPackageInfo);

            globalEvents.Push(new AutoUpdateStatusMessage { ShowNotification = false, State = State });
        }

        private void CheckNewVersion()
        {
            // This intermediate value is not pushed. Callers that test the state gate while it is
            // set skip their own check.
            State = AutoUpdateState.CheckingNewVersion;

            try
            {
                var installerPackageInfo = GetInstallerPackageInfo();
                State = CheckNewVersionFromPackageInfo(installerPackageInfo);
            }
            catch(Exception ex)
            {
                // Errors become CheckError, which the next tick or a HasNewVersion call retries.
                exceptionLogger.Log(ex, true, false);
                State = AutoUpdateState.CheckError;
            }
        }

        /// <summary>
        /// A null info, an unparsable version, or an equal or older version all give NoNewVersion.
        /// With installed 2.3.0, a server "2.4" gives NewVersionAvailable and "2.3.0" gives
        /// NoNewVersion.
        /// </summary>
        private AutoUpdateState CheckNewVersionFromPackageInfo(InstallerPackageInfo installerPackageInfo)
        {
            Version serverVersion = null;

            if(installerPackageInfo != null)
            {
                Version.TryParse(installerPackageInfo.Version, out serverVersion);
            }

            return serverVersion != null && serverVersion > InstalledVersion ? AutoUpdateState.NewVersionAvailable : AutoUpdateState.NoNewVersion;
        }

        /// <summary>
        /// A notification is requested only when this tick found a newer version.
        /// </summary>
        private void TimerTick(object s)
        {
            exceptionLogger.Process(() =>
            {
                if(State == AutoUpdateState.NoNewVersion || State == AutoUpdateState.CheckError)
                {
                    CheckNewVersion();
                    globalEvents.Push(new AutoUpdateStatusMessage
                    {
                        ShowNotification = State == AutoUpdateState.NewVersionAvailable,
                        State = State,
                    });
                }
            });
        }

        /// <summary>
        /// The second delegate given to Process resets State to CheckError and announces it.
        /// </summary>
        private void DownloadAndInstall()
        {
            exceptionLogger.Process(() =>
            {
                var installerPackageAdapter = GetNewInstallerPackageAdapter();
                InstallerPackageInfo installerPackageInfo = null;

                string installerFilePath;

                // Only the package lookup and the download are covered. A failure there goes to
                // UpdateDownloadFailed, and the return skips Install.
                try
                {
                    installerPackageInfo = GetInstallerPackageInfo();
                    installerFilePath = installerAdapter.Download(installerPackageAdapter, installerPackageInfo, downloadFolder);
                }
                catch (Exception ex)
                {
                    UpdateDownloadFailed(ex, installerPackageInfo);
                    return;
                }

                // The final State is set later by InstallerProcessOnExited, not here.
                installerAdapter.Install(installerFilePath, installerPackageInfo, InstallerProcessOnExited, IsAllUsersInstallation);
            }, () =>
            {
                State = AutoUpdateState.CheckError;
                globalEvents.Push(new AutoUpdateStatusMessage
                {
                    ShowNotification = false,
                    State = State,
                });
            });
        }

        /// <summary>
        /// Exit code 0 gives NoNewVersion and any other code gives CheckError. A sender that is not
        /// a Process, such as InstallerAdapter calling this after a cancelled elevation prompt,
        /// also gives CheckError.
        /// </summary>
        private void InstallerProcessOnExited(object sender, EventArgs eventArgs)
        {
           var process = sender as Process;

            if (process != null)
            {
                State = process.ExitCode == 0
                    ? AutoUpdateState.NoNewVersion
                    : AutoUpdateState.CheckError;
            }
            else
            {
                State = AutoUpdateState.CheckError;
            }

            globalEvents.Push(new AutoUpdateStatusMessage { ShowNotification = false, State = State });
        }
    }
}

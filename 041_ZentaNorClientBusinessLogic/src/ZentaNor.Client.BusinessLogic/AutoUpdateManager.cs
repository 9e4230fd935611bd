/*
 * Checks a package server for a newer installer than the running assembly and, when asked,
 * downloads it and runs it as an MSI or a bootstrapper executable. One state field drives
 * everything: checks run only from Skipped or Error and move to NewVersion, Skipped or Error.
 * StartDownloadAndInstall moves NewVersion to Updating and does the download and install on a
 * long-running task. The installer's exit then sets Skipped on exit code 0 and Error otherwise.
 * Initialize must run after CheckDelay and CheckInterval are set, since it starts the periodic
 * timer from them. Every state change is announced through an AutoUpdateStatusMessage on the
 * global event stream.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Text;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models.Messages;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.Setup.Extentions;
using ProxySettings = ZentaNor.Rest.Client.DTO.ProxySettings;

namespace ZentaNor.Client.BusinessLogic
{
    public class AutoUpdateManager : IAutoUpdateManager
    {

        #region Constants

        //Config Constnts
        private const int DISABLED = -1;

        private const string MSI = "msiexec";
        private const string MSI_COMMAND = "/qb /i \"{0}\"";
        private const string ALLUSERS = " ALLUSERS=1";
        /// <summary>
        /// Fallback package id, used only when the server lists no entry with NEW_APP_ID.
        /// </summary>
        private const string OLD_APP_ID = "renviDex";
        private const string NEW_APP_ID = "renviDex.new";

        //Command constants
        private const string MSI_EXTENSION = "msi";
        private const string BOOTSTRAPPER_EXTENSION = "exe";
        private const string RUN_AS_ADMINISTRATOR = "runas";

        //Win 32 Exception constants
        private const int ERROR_CANCELLED = 1223;

        //Log format constans
        private const string MSIEXEC_LOG_COMMAND_FORMAT = @"/l*vx ""{0}""";
        private const string BOOTSTRAPPER_LOG_COMMAND_FORMAT = @"-log ""{0}""";
        private const string MSIEXEC_LOG_FILE_NAME_FORMAT = @"install{0}.log";
        private const string BOOTSTRAPPER_LOG_FILE_NAME_FORMAT = @"bootstrapper_install{0}.log";
        #endregion



        #region Fields

        private readonly IExceptionLogger exceptionLogger;
        private readonly IEchoingSettingsAdapter settingsAdapter;
        private readonly IEventStream globalEvents;
        private readonly IHostSettings hostSettings;
        private readonly IProxySettings proxySettings;
        private readonly Version installedVersion;
        private readonly IThreadingTimer checkTimer;
        /// <summary>
        /// Computed once in the constructor; when true, MSI installs get ALLUSERS=1 and run
        /// elevated.
        /// </summary>
        private readonly bool renviDexInstalledForAllUsers;
        private readonly IProcessesHelper processesHelper;
        private readonly IMessageProvider messageProvider;
        private readonly IAutoUpdateSettings autoUpdateSettings;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly ILoggingSettings loggingSettings;
        /// <summary>
        /// Never locked, yet written by the timer callback, the public methods, the background
        /// install task and the installer exit handler.
        /// </summary>
        private AutoUpdateState state;

        #endregion

        #region Constructors

        public AutoUpdateManager(
            IExceptionLogger exceptionLogger, 
            IEchoingSettingsAdapter settingsAdapter, 
            IEventStream globalEvents, 
            IHostSettings hostSettings, 
            IAssemblyVersionProvider assemblyVersionHelper, 
            IProxySettings proxySettings, 
            IProcessesHelper processesHelper,
            IMessageProvider messageProvider,
            IAutoUpdateSettings autoUpdateSettings,
            IThreadingTimer checkTimer,
            ITaskFactoryHelper taskFactoryHelper,
            ILoggingSettings loggingSettings)
        {
            this.processesHelper = processesHelper;
            this.exceptionLogger = exceptionLogger;
            this.settingsAdapter = settingsAdapter;
            this.globalEvents = globalEvents;
            this.hostSettings = hostSettings;
            this.proxySettings = proxySettings;
            this.messageProvider = messageProvider;
            this.autoUpdateSettings = autoUpdateSettings;
            // Version.Parse throws on a malformed version string, so construction fails rather
            // than comparing against a bad value later.
            this.installedVersion = Version.Parse(assemblyVersionHelper.GetAssemblyVersion());
            this.checkTimer = checkTimer;
            this.checkTimer.CallBack += TimerTick;
            this.taskFactoryHelper = taskFactoryHelper;
            this.loggingSettings = loggingSettings;

            // The checker is given an empty callback, so nothing it reports through that delegate
            // is kept.
            var renviDexInstallationPresenceChecker = new RenviDexInstallationPresenceChecker(s => { });
            this.renviDexInstalledForAllUsers = renviDexInstallationPresenceChecker.IsRenviDexInstalledForAllUsers();
        }

        #endregion

        #region Private Methods

        private void TimerTick(object s)
        {
            exceptionLogger.Process(() =>
            {
                // Periodic ticks do nothing while a new version is waiting, an install is running
                // or a check is in progress, so an announced update is not re-queried.
                if (state == AutoUpdateState.Skipped || state == AutoUpdateState.Error)
                {
                    CheckNewVersion();
                    // A notification is requested only when this tick found a new version.
                    globalEvents.Push(new AutoUpdateStatusMessage { ShowNotification = state == AutoUpdateState.NewVersion, State = state });
                }
            });
        }

        private InstallerPackageInfo GetInstallerPackageInfo()
        {
            var infos = GetNewInstallerPackageAdapter().GetVersions();

            // SingleOrDefault throws if two entries share an id; CheckNewVersion turns that into
            // the Error state.
            InstallerPackageInfo info = infos.SingleOrDefault(i => i.Id == NEW_APP_ID);

            if (info == null)
            {
                info = infos.SingleOrDefault(i => i.Id == OLD_APP_ID);
            }

            return info;          
        }

        private void CheckNewVersion()
        {
            // Checking stays set for the whole network call, which stops overlapping ticks and
            // HasNewVersion from starting a second check.
            state = AutoUpdateState.Checking;
            try
            {
                var installerPackage = GetInstallerPackageInfo();

                CheckNewVersionFromPackageInfo(installerPackage);
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);
                state = AutoUpdateState.Error;
            }
        }

        private void CheckNewVersionFromPackageInfo(InstallerPackageInfo installerPackageInfo)
        {
            // A missing package or an unparsable version string is treated as "nothing newer".
            if (installerPackageInfo == null || !Version.TryParse(installerPackageInfo.Version, out var v))
                v = null;

            bool newAvailable = v != null && v > installedVersion;
            state = newAvailable ? AutoUpdateState.NewVersion : AutoUpdateState.Skipped;
        }

        private void DownloadAndInstall()
        {
            exceptionLogger.Process(() =>
            {
                var adapter = GetNewInstallerPackageAdapter();
                string fileName;
                InstallerPackageInfo installerPackageInfo = null;
                try
                {
                    installerPackageInfo = GetInstallerPackageInfo();
                    fileName = Path.GetFileName(installerPackageInfo.Url);
                    Microsoft.Practices.Unity.Utility.Guard.ArgumentNotNull(fileName, nameof(fileName));
                    // Any earlier download with the same name in DownloadFolder is deleted first.
                    fileName = Path.Combine(DownloadFolder, fileName);
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }

                    adapter.Download(installerPackageInfo, fileName);
                }
                catch (Exception ex)
                {
                    exceptionLogger.Log(ex);
                    // If the server query itself failed, the state goes back to NewVersion so the
                    // user can try again; otherwise it is recomputed from the fetched package.
                    if (installerPackageInfo is null)
                    {
                        state = AutoUpdateState.NewVersion;
                    }
                    else
                    {
                        CheckNewVersionFromPackageInfo(installerPackageInfo);
                    }

                    globalEvents.Push(new AutoUpdateStatusMessage { ShowNotification = false, State = state });

                    messageProvider.ShowError(Resources.CheckAutoUpdateReturnedError, false, false);

                    return;
                }

                var extension = FileNameNormalization.GetFileExtensionWithoutDot(fileName);
                var startInfo = new ProcessStartInfo();

                try
                {
                    // The extension is compared in lower case without the dot, so only "msi" or
                    // "exe" is accepted.
                    if (extension == MSI_EXTENSION)
                    {
                        startInfo.FileName = MSI;

                        var installationCommand = string.Format(MSI_COMMAND, fileName);
                        var logCommand = GetLogCommand(false, installerPackageInfo.Version);
                        var combinedCommand = string.Join(" ", installationCommand, logCommand);

                        if (renviDexInstalledForAllUsers)
                        {
                            combinedCommand += ALLUSERS;
                            startInfo.Verb = RUN_AS_ADMINISTRATOR;
                        }

                        processesHelper.StartProcess(startInfo, combinedCommand, InstallerProcessOnExited);
                    }
                    else if (extension == BOOTSTRAPPER_EXTENSION)
                    {
                        startInfo.FileName = fileName;
                        var logCommand = GetLogCommand(true, installerPackageInfo.Version);

                        // Shell execution is turned off for the executable, so no verb is set and
                        // it is not elevated here.
                        startInfo.UseShellExecute = false;
                        processesHelper.StartProcess(startInfo, logCommand, InstallerProcessOnExited);
                    }
                    else
                    {
                        throw new NotSupportedException("Installer extension is not supported");
                    }
                }
                catch (Win32Exception installCancelException)
                {
                    // A declined elevation goes through the exit handler with no Process as
                    // sender, which sets Error and announces it; other Win32 failures are
                    // rethrown.
                    if (installCancelException.NativeErrorCode == ERROR_CANCELLED)
                    {
                        InstallerProcessOnExited(this, EventArgs.Empty);
                    }
                    else
                    {
                        throw;
                    }
                }                
            },
            () =>
            {
                // Second delegate given to Process, next to the work delegate; it sets the Error
                // state and announces it without a notification.
                state = AutoUpdateState.Error;
                globalEvents.Push(new AutoUpdateStatusMessage { ShowNotification = false, State = state });
            });
        }

        private string GetLogCommand(bool isBootstrapperLogCommand, string version)
        {
            // The local time text depends on the current culture, so spaces, slashes and colons
            // are replaced to make it usable in a file name.
            string replacedDateNow = ReplaceInvalidFileNameChars(DateTime.Now.ToString());
            version = ReplaceInvalidFileNameChars(version);
            string logFileName = $"{replacedDateNow}_v{version}";
            string logFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), loggingSettings.LogFolderName);

            string fileName = isBootstrapperLogCommand ?
                                string.Format(BOOTSTRAPPER_LOG_FILE_NAME_FORMAT, logFileName) :
                                string.Format(MSIEXEC_LOG_FILE_NAME_FORMAT, logFileName);

            // The folder and file name are joined with a backslash; for example, version "2.4.0"
            // gives ...\install<time>_v2.4.0.log for MSI or
            // ...\bootstrapper_install<time>_v2.4.0.log for the bootstrapper.
            string logNameFile = string.Join(@"\", logFolderPath, fileName);

            return isBootstrapperLogCommand ?
                                string.Format(BOOTSTRAPPER_LOG_COMMAND_FORMAT, logNameFile) :
                                string.Format(MSIEXEC_LOG_COMMAND_FORMAT, logNameFile);
        }

        /// <summary>
        /// Every invalid file-name character and every whitespace character is replaced with '-',
        /// so "2.4 beta" becomes "2.4-beta".
        /// </summary>
        private static string ReplaceInvalidFileNameChars(string originString)
        {
            StringBuilder builder = new StringBuilder(originString);

            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            foreach (var symbol in originString)
            {
                if (invalidFileNameChars.Contains(symbol) || char.IsWhiteSpace(symbol))
                {
                    builder.Replace(symbol, '-');
                }
            }

            return builder.ToString();
        }

        private void InstallerProcessOnExited(object sender, EventArgs eventArgs)
        {
            if (sender is Process process)
            {
                // Exit code 0 returns to Skipped, so the next tick checks again; any other code
                // sets Error, which is retried the same way.
                state = process.ExitCode == 0 ? AutoUpdateState.Skipped : AutoUpdateState.Error;
            }
            else
            {
                state = AutoUpdateState.Error;
            }
            globalEvents.Push(new AutoUpdateStatusMessage { ShowNotification = false, State = state });
        }

        #endregion

        #region IAutoUpdateManager Implementation
        public void Initialize()
        {
            if (settingsAdapter.GetAutoUpdate())
            {
                // The first check comes CheckDelay seconds after startup, and later ones every
                // CheckInterval minutes.
                checkTimer.Change(TimeSpan.FromSeconds(CheckDelay), TimeSpan.FromMinutes(CheckInterval));
                state = AutoUpdateState.Skipped;
            }
            else
            {
                // With auto-update off the state is not changed here, so the message below carries
                // whatever state the field already holds.
                checkTimer.Change(DISABLED, DISABLED);
            }
            globalEvents.Push(new AutoUpdateStatusMessage { ShowNotification = false, State = state });
        }



        /// <summary>
        /// Runs a check on the calling thread only from Skipped or Error; in any other state it
        /// reports the cached state without contacting the server.
        /// </summary>
        public bool HasNewVersion()
        {
            if (state == AutoUpdateState.Skipped || state == AutoUpdateState.Error)
            {
                CheckNewVersion();
            }
            globalEvents.Push(new AutoUpdateStatusMessage { ShowNotification = false, State = state });
            return state == AutoUpdateState.NewVersion;
        }

        public void StartDownloadAndInstall()
        {
            // Calls in any state other than NewVersion are ignored, which also stops a second
            // install from starting while one is under way.
            if (state == AutoUpdateState.NewVersion)
            {
                state = AutoUpdateState.Updating;
                globalEvents.Push(new AutoUpdateStatusMessage { ShowNotification = true, State = state });

                taskFactoryHelper.StartNew(DownloadAndInstall, TaskCreationOptions.LongRunning);
            }
        }

        /// <summary>
        /// Virtual so that a subclass can supply another adapter; a new adapter is built on every
        /// call, so host, URL and proxy changes take effect at once.
        /// </summary>
        public virtual IInstallerPackageAdapter GetNewInstallerPackageAdapter()
        {
            string host = hostSettings.Host;
            string url = InstallerVersionUrl;

            if (EnvironmentHelper.IsAlternativeUpdateUrlEnabled)
            {
                // The alternative URL is split into its authority (host plus any port) and its
                // path with query, and these replace the configured host and InstallerVersionUrl.
                var uri = new Uri(EnvironmentHelper.AlternativeUpdateUrl);
                host = uri.Authority;
                url = uri.PathAndQuery;
            }

            var proxy = ProxySettings.GetWebProxyFromSettings(ProxyHelper.ConvertProxySettings(proxySettings));

            return new InstallerPackageAdapter(url, host, proxy);
        }

        public AutoUpdateState State
        {
            get
            {
                return state;
            }
        }

        public Version InstalledVersion
        {
            get
            {
                return installedVersion;
            }
        }

        public string InstallerVersionUrl { get; set; }

        public string DownloadFolder { get; set; }

        public int CheckDelay { get; set; }

        public int CheckInterval { get; set; }

        /// <summary>
        /// True only when auto-update is enabled and update prompts are also turned on.
        /// </summary>
        public bool ShowNewVersionAvailableNotification => autoUpdateSettings.AutoUpdateEnabled &&
                                                           autoUpdateSettings.PromptForAutomaticUpdates;
        #endregion
    }
}

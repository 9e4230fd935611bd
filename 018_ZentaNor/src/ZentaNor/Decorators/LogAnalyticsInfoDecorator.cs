/*
 * After a decorated call exits, scans its arguments on a background task and publishes analytics
 * when they hold a refresh-token response carrying both tokens and a current user id can be found.
 * Two events go to the events publisher. The first is the number of files directly in the user's
 * echoing folder. The second is a RAM, disk and CPU snapshot, sent only when its JSON differs from
 * the one last stored through the analytics adapter. Any exception in this work goes to the
 * exception logger instead of the caller.
 */
using System;
using System.Linq;
using System.IO;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Client.DTO;
using System.Threading.Tasks;

namespace ZentaNor.Decorators
{
    public class LogAnalyticsInfoDecorator : ILogAnalyticsInfoDecorator
    {
        private readonly ISplunkEventsPublisher splunkEventsPublisher;
        private readonly IEchoingSettingsAdapter echoingSettingsAdapter;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IUserAdapter userAdapter;
        private readonly IAnalyticsInfoAdapter analyticsInfoAdapter;
        private readonly IEchoingProcess echoingProcess;

        public LogAnalyticsInfoDecorator(ISplunkEventsPublisher splunkEventsPublisher,
                                        IEchoingSettingsAdapter echoingSettingsAdapter,
                                        IEnvironmentHelper environmentHelper,
                                        IExceptionLogger exceptionLogger,
                                        IUserAdapter userAdapter,
                                        IAnalyticsInfoAdapter analyticsInfoAdapter,
                                        IEchoingProcess echoingProcess)
        {
            this.splunkEventsPublisher = splunkEventsPublisher;
            this.environmentHelper = environmentHelper;
            this.echoingSettingsAdapter = echoingSettingsAdapter;
            this.exceptionLogger = exceptionLogger;
            this.userAdapter = userAdapter;
            this.analyticsInfoAdapter = analyticsInfoAdapter;
            this.echoingProcess = echoingProcess;
        }

        public void OnExit(CallInformation callInfo)
        {
            // OnExit returns at once and nothing awaits this task, so the catch below is the only
            // place its failures surface.
            Task.Run(() =>
            {
                try
                {
                    bool isNeedToLog = false;

                    // A non-empty string argument is skipped and keeps the current decision. Any
                    // other argument that is not a complete token response, including null, forces
                    // false and ends the scan. Example: (response, "abc") logs if a user is found,
                    // but (response, 5) never logs.
                    for (var i = 0; i < callInfo.MethodArguments.Count(); i++)
                    {
                        var refreshTokenResponse = ((object[])callInfo.MethodArguments)[i] as NdRefreshTokenResponse;
                        var revokeToken = ((object[])callInfo.MethodArguments)[i] as string;

                        if (refreshTokenResponse != null &&
                            !string.IsNullOrEmpty(refreshTokenResponse.AccessToken) &&
                            !string.IsNullOrEmpty(refreshTokenResponse.RefreshToken))
                        {
                            // Because of ||, user info is fetched and saved only when
                            // GetCurrentUserId has no result; .Result blocks this pool thread
                            // until that fetch completes.
                            isNeedToLog = userAdapter.GetCurrentUserId().HasResult || echoingProcess.ObtainAndSaveCurrentUserInfo().Result;
                        }
                        else if (string.IsNullOrEmpty(revokeToken))
                        {
                            isNeedToLog = false;
                            break;
                        }
                    }

                    if (isNeedToLog && environmentHelper.EnableAnalyticLogging)
                    {
                        // The path is the echoing folder, a backslash and the user id. Only
                        // top-level files are counted, and the count is sent as text.
                        splunkEventsPublisher.LogEchoFolderInfo(TargetProcessInfo.GetSnapshot(),
                            new EchoFolderInfo
                            {
                                AmountOfFiles = Directory.EnumerateFiles($"{echoingSettingsAdapter.EchoingFolderPath}\\{userAdapter.GetCurrentUserId().Result}", "*.*",
                                                                SearchOption.TopDirectoryOnly)
                                                                .Count().ToString()
                            });

                        LogUserEnvironmentInfo();
                    }
                }
                catch (Exception e)
                {
                    exceptionLogger.Log(e);
                }
            });
        }

        private void LogUserEnvironmentInfo()
        {
            var userEnvInfo = new UserEnvironmentInfo
            {
                RAMInformation = RamInformation.GetInfo(),
                HardDriveInformation = HardDriveInformation.Info,
                CPUInformation = CPUInformation.GetInfo()
            };

            var json = Newtonsoft.Json.JsonConvert.SerializeObject(userEnvInfo);

            // When nothing is stored yet, ?. yields null, which is not true, so the snapshot is
            // published. The new JSON is stored before publishing.
            if (analyticsInfoAdapter.GetLoggedEnvironmentInfo()?.Equals(json) != true)
            {
                analyticsInfoAdapter.SetLoggedEnvironmentInfo(json);
                splunkEventsPublisher.LogUserEnvironmentInfo(TargetProcessInfo.GetSnapshot(), userEnvInfo);
            }
        }
    }
}

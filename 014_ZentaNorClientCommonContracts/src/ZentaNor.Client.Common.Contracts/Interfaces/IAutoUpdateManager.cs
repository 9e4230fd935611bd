/*
 * Takes its host, URL, download folder and two integer check timings in Initialize, and exposes
 * the update state, the installed version and whether to show a new-version notice.
 */
using System;

using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IAutoUpdateManager
    {
        void Initialize(string installerVersionHost, string installerVersionUrl, string downloadFolder, int checkDelay, int checkInterval);
        void Launch();
        bool HasNewVersion();
        void StartDownloadAndInstall();
        AutoUpdateState State { get; }
        Version InstalledVersion { get; }
        bool ShowNewVersionAvailableNotification { get; }
    }
}

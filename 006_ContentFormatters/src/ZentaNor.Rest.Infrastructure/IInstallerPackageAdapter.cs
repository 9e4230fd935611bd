/*
 * Lists the installer packages on offer and downloads a chosen one to a local file.
 */
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Rest.Infrastructure
{
    public interface IInstallerPackageAdapter
    {
        InstallerPackageInfo[] GetVersions();

        void Download(InstallerPackageInfo installerPackageInfo, string fileName);
    }
}

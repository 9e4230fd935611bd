/*
 * Abstracts listing installer package versions and downloading a chosen one to a file.
 */
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Rest.Client
{
    public interface IInstallerPackageAdapter
    {
        InstallerPackageInfo[] GetVersions();

        void Download(InstallerPackageInfo installerPackageInfo, string fileName);
    }
}

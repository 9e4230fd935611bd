using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Rest.Contracts.Controllers
{
    /// <summary>
    /// Proxy Installer Package
    /// </summary>
    public interface IInstallerPackage
    {
        /// <summary>
        /// Gets version of installer package
        /// </summary>
        /// <returns>Installer package info</returns>
        InstallerPackageInfo[] GetVersions();

        /// <summary>
        /// Download installer package
        /// </summary>
        /// <param name="installerPackageInfo">Installer package info</param>
        /// <param name="fileName">File name</param>
        void Download(InstallerPackageInfo installerPackageInfo, string fileName);
    }
}

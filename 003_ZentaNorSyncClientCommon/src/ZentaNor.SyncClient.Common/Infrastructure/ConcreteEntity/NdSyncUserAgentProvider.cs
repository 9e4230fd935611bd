/*
 * Builds the user agent string sent with requests from three pieces: the app's display version,
 * the Windows version read through WMI, and whether the operating system is 64-bit. Each call runs
 * the WMI query again.
 */
using System;
using System.Management;
using System.Text;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class NdSyncUserAgentProvider : IUserAgentProvider
    {
        private const string NdSyncAppName = "ndSync";
        private const string OsName = "Windows";
        private const string X64 = "x64";
        private const string X86 = "x86";

        private const string NameVersionFormat = "{0}/{1} ";
        private const string NameVersionBitnessFormat = "{0}/{1} ({2}) ";

        private readonly IAppDisplayVersionProvider appDisplayVersionProvider;

        public NdSyncUserAgentProvider(IAppDisplayVersionProvider appDisplayVersionProvider)
        {
            this.appDisplayVersionProvider = appDisplayVersionProvider;
        }

        public string GetUserAgentString(bool publishExceptionsToSplunk = true)
        {
            var userAgentBuilder = new StringBuilder();
            // The result has two name/version parts, each ending in a space, for example
            // ndSync/1.2.3 (4) Windows/10.0.19045 (x64) with a trailing space.
            userAgentBuilder.AppendFormat(
                NameVersionFormat,
                NdSyncAppName,
                appDisplayVersionProvider.GetAppDisplayVersion());

            userAgentBuilder.AppendFormat(
                NameVersionBitnessFormat,
                OsName,
                GetOSVersionNumber(),
                GetOSBitness());

            return userAgentBuilder.ToString();
        }

        private string GetOSVersionNumber()
        {
            // Takes the Version property of the first Win32_OperatingSystem object. The using
            // blocks dispose the searcher and the collection even on the early return.
            using (var mo = new ManagementObjectSearcher("SELECT Version FROM Win32_OperatingSystem"))
            {
                using (var moc = mo.Get())
                {
                    foreach (var managementObject in moc)
                    {
                        return managementObject["Version"].ToString();
                    }
                }
            }

            // Reached only when the query returns no objects.
            return string.Empty;
        }

        private string GetOSBitness()
        {
            // Reports the operating system's bitness, not the process's, so a 32-bit process on
            // 64-bit Windows still gets x64.
            return Environment.Is64BitOperatingSystem ? X64 : X86;
        }
    }
}

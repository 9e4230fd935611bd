/*
 * Builds a user agent of the form AppName/assembly version followed by Windows/OS version
 * (bitness), each piece ending in a space. The OS version is looked up through WMI once and cached
 * in a field. If the query fails or returns nothing, Environment.OSVersion is used instead, and
 * any failure is logged, with the caller choosing whether the log is published.
 */
using System;
using System.Management;
using System.Text;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.BusinessLogic
{
    /// <summary>
    /// The user agent of the host's REST calls: renviDex and its version, Windows and its version and bitness
    /// </summary>
    public class UserAgentProvider : IUserAgentProvider
    {
        private const string AppName = "renviDex";
        private const string OsName = "Windows";
        private const string X64 = "x64";
        private const string X86 = "x86";

        /// <summary>
        /// Both formats end in a space, so the two pieces join with a space and the whole string
        /// keeps one trailing space.
        /// </summary>
        private const string NameVersionFormat = "{0}/{1} ";
        private const string NameVersionBitnessFormat = "{0}/{1} ({2}) ";

        private readonly IAssemblyVersionProvider assemblyVersionProvider;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Holds the first result, whether from WMI or the fallback; later calls return it without
        /// querying again.
        /// </summary>
        private string osVersion;

        public UserAgentProvider(IAssemblyVersionProvider assemblyVersionProvider, IExceptionLogger exceptionLogger)
        {
            this.assemblyVersionProvider = assemblyVersionProvider;
            this.exceptionLogger = exceptionLogger;
        }

        public string GetUserAgentString(bool publishExceptionsToSplunk = true)
        {
            var userAgentBuilder = new StringBuilder();
            userAgentBuilder.AppendFormat(NameVersionFormat, AppName, assemblyVersionProvider.GetAssemblyVersion());
            // Bitness is the operating system's, not the process's: a 32-bit process on 64-bit
            // Windows still reports x64.
            userAgentBuilder.AppendFormat(NameVersionBitnessFormat, OsName, GetOSVersionNumber(publishExceptionsToSplunk),
                Environment.Is64BitOperatingSystem ? X64 : X86);

            return userAgentBuilder.ToString();
        }

        // Windows reports its true version through WMI (Environment.OSVersion stops at 6.2 for an application without a manifest)
        private string GetOSVersionNumber(bool publishExceptionsToSplunk)
        {
            if (osVersion != null)
            {
                return osVersion;
            }

            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT Version FROM Win32_OperatingSystem"))
                using (var operatingSystems = searcher.Get())
                {
                    foreach (var operatingSystem in operatingSystems)
                    {
                        // Only the first returned instance is read; the assignment both caches the
                        // value and returns it.
                        return osVersion = operatingSystem["Version"].ToString();
                    }
                }
            }
            catch (Exception exception)
            {
                // A failed query is logged and then falls through to the fallback;
                // publishExceptionsToSplunk only decides whether the log is published.
                exceptionLogger.Log(exception, publishExceptionsToSplunk);
            }

            // Also reached when the query returns no instances; the fallback is cached too, so WMI
            // is not queried again.
            return osVersion = Environment.OSVersion.Version.ToString();
        }
    }
}

/*
 * Reads the client's per-machine and per-user switches and derives the names of its inter-process
 * channels. The pipe URIs and the mutex name share one suffix, the SHA-1 hex of the Windows
 * account name, so each process of the same user arrives at the same names. Each switch reads the
 * registry again on every access, with the machine value checked first. The static properties are
 * exposed again through explicit IEnvironmentHelper members for callers that use the interface.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
    /// <summary>
    /// The environment of the client for the current Windows user: the named pipes and the mutex of the echoing client (named
    /// by a hash of the user name) and the switches an administrator or the user sets under Software\VelveDex\ZentaNor.
    /// </summary>
    public class EnvironmentHelper : IEnvironmentHelper
    {
        /// <summary>
        /// ReadValue looks up this path under both HKEY_LOCAL_MACHINE and HKEY_CURRENT_USER.
        /// </summary>
        private const string AppRegistryPath = @"Software\VelveDex\ZentaNor";
        private const string EchoingServicePipeFormat = "net.pipe://localhost/ZentaNor/EchoingService/{0}";
        private const string NotificationServicePipeFormat = "net.pipe://localhost/ZentaNor/NotificationService/{0}";
        private const string EchoingClientMutexFormat = "renviDexMutex_{0}";

        /// <summary>
        /// Computed at first use and then fixed for the life of the process.
        /// </summary>
        private static readonly Lazy<string> UserHash = new Lazy<string>(() => HashString(WindowsIdentity.GetCurrent().Name));

        public static string EchoingClientMutexName => string.Format(EchoingClientMutexFormat, UserHash.Value);

        public static bool IsTracingEnabled => ReadFlag(RegistrySettingsNames.TracingEnabled);

        public static bool IsRestTracingEnabled => ReadFlag("RestTracingEnabled");

        public static bool IsSplunkTracingEnabled => ReadFlag("SplunkTracingEnabled");

        public static bool IsContentServerEnabled => ReadFlag("ContentServerEnabled");

        public static bool IsPerformanceMetricsEnabled => ReadFlag("PerformanceMetricsEnabled");

        public static bool EnableAnalyticLogging => ReadFlag("EnableAnalyticLogging");

        public static bool ShowComputerOption => ReadFlag(RegistrySettingsNames.ShowComputerOption);

        /// <summary>
        /// Null when neither hive has the value.
        /// </summary>
        public static string AlternativeUpdateUrl => ReadValue("AlternativeUpdateUrl");

        /// <summary>
        /// An empty string counts as disabled, the same as a missing value.
        /// </summary>
        public static bool IsAlternativeUpdateUrlEnabled => !string.IsNullOrEmpty(AlternativeUpdateUrl);

        Uri IEnvironmentHelper.EchoingNamedPipeUri => new Uri(string.Format(EchoingServicePipeFormat, UserHash.Value));

        Uri IEnvironmentHelper.NotificationNamedPipeUri => new Uri(string.Format(NotificationServicePipeFormat, UserHash.Value));

        string IEnvironmentHelper.EchoingClientMutexName => EchoingClientMutexName;

        bool IEnvironmentHelper.IsTracingEnabled => IsTracingEnabled;

        bool IEnvironmentHelper.IsRestTracingEnabled => IsRestTracingEnabled;

        bool IEnvironmentHelper.IsContentServerEnabled => IsContentServerEnabled;

        bool IEnvironmentHelper.IsSplunkTracingEnabled => IsSplunkTracingEnabled;

        bool IEnvironmentHelper.IsAlternativeUpdateUrlEnabled => IsAlternativeUpdateUrlEnabled;

        string IEnvironmentHelper.AlternativeUpdateUrl => AlternativeUpdateUrl;

        bool IEnvironmentHelper.ShowComputerOption => ShowComputerOption;

        bool IEnvironmentHelper.EnableAnalyticLogging => EnableAnalyticLogging;

        bool IEnvironmentHelper.IsPerformanceMetricsEnabled => IsPerformanceMetricsEnabled;

        public string GetHashString(string inputString)
        {
            return HashString(inputString);
        }

        /// <summary>
        /// Only checks that the mutex exists; the handle is released at once and the mutex is never
        /// waited on, so this process takes no ownership of it.
        /// </summary>
        public bool IsEchoingClientAlreadyLaunched()
        {
            if (!Mutex.TryOpenExisting(EchoingClientMutexName, out var mutex))
            {
                return false;
            }

            mutex.Dispose();
            return true;
        }

        /// <summary>
        /// The bitness in parentheses is the process's, so a 32-bit process can report 32 while the
        /// OS part says 64-bit OS: True.
        /// </summary>
        public string GetEnvironmentInfo()
        {
            var process = Process.GetCurrentProcess();
            return $"OS: {Environment.OSVersion}; 64-bit OS: {Environment.Is64BitOperatingSystem}; CLR: {Environment.Version}; " +
                   $"Process: {process.ProcessName} ({(Environment.Is64BitProcess ? "64" : "32")}-bit); Machine: {Environment.MachineName}";
        }

        /// <summary>
        /// Always yields 40 lowercase hex characters, because SHA-1 gives 20 bytes and each byte is
        /// written as two digits.
        /// </summary>
        private static string HashString(string inputString)
        {
            using (var algorithm = SHA1.Create())
            {
                var sb = new StringBuilder();
                foreach (var b in algorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString)))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Only text that bool.TryParse reads as true, such as "True" or "true", turns a switch on;
        /// a DWORD 1 reads as "1" and leaves it off, as does a missing or unparsable value.
        /// </summary>
        private static bool ReadFlag(string valueName)
        {
            return bool.TryParse(ReadValue(valueName), out var value) && value;
        }

        /// <summary>
        /// The machine value takes precedence when both hives have one; values that are not
        /// strings, such as DWORDs, are turned into text by ToString.
        /// </summary>
        private static string ReadValue(string valueName)
        {
            using (var machineKey = Registry.LocalMachine.OpenSubKey(AppRegistryPath))
            using (var userKey = Registry.CurrentUser.OpenSubKey(AppRegistryPath))
            {
                return (machineKey?.GetValue(valueName) ?? userKey?.GetValue(valueName))?.ToString();
            }
        }
    }
}

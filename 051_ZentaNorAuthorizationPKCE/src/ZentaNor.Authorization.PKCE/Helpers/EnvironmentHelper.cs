/*
 * Reports the host operating system and the entry assembly version as strings, each built once on
 * first read through a Lazy and then cached for later reads. The OS string joins the .NET platform
 * name, the Version property from a WMI query on Win32_OperatingSystem, and the OS bit size, in
 * the form "Win32NT/<version> (x64)".
 */
using System;
using System.Linq;
using System.Management;
using System.Reflection;

namespace ZentaNor.Authorization.PKCE.Helpers
{
    /// <summary>
    /// Provides methods to collect the information about the hosting environment.
    /// </summary>
    internal static class EnvironmentHelper
    {
        private const string VersionPropertyName = "Version";
        private const string UnknownPropertyValue = "unknown";

        private static readonly Lazy<string> OSInfoInstance =
            new Lazy<string>(GetOsInfo);

        /// <summary>
        /// The version is looked up by reflection only when AppVersion is first read.
        /// </summary>
        private static readonly Lazy<string> AppVersionInstance =
            new Lazy<string>(() => $"{Assembly.GetEntryAssembly().GetName().Version}");

        /// <summary>
        /// The OS version and edition information.
        /// </summary>
        public static string OsInfo => OSInfoInstance.Value;

        /// <summary>
        /// The application version.
        /// </summary>
        public static string AppVersion => AppVersionInstance.Value;

        private static string GetOsInfo()
        {
            // When the query returns no rows, FirstOrDefault yields null, and
            // GetPropertyValueString then reports "unknown" for the version.
            var os = new ManagementObjectSearcher("SELECT Version FROM Win32_OperatingSystem").Get()
                .Cast<ManagementObject>()
                .FirstOrDefault();
            string platform = Environment.OSVersion.Platform.ToString();
            string version = GetPropertyValueString(os, VersionPropertyName);
            // This checks whether the operating system is 64-bit, not whether the current process
            // is.
            string bitSize = Environment.Is64BitOperatingSystem ? "x64" : "x32"; // bit-size

            return $"{platform}/{version} ({bitSize})";
        }

        private static string GetPropertyValueString(
            ManagementObject managementObject,
            string propertyName)
        {
            return managementObject?.GetPropertyValue(propertyName).ToString() ??
                   UnknownPropertyValue;
        }
    }
}

/*
 * Parses an Office application version string into OfficeVersions and uses it to decide whether
 * keeping unsaved changes is enabled.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.AddIn
{
    public static class AddInHelper
    {
        /// <summary>
        /// Takes the text before the current culture's decimal separator, then before the first dot
        /// if one remains, so "16.0" yields 16 under both "." and "," cultures.
        /// </summary>
        public static OfficeVersions GetOfficeVersion(string applicationVersion)
        {
            var thousandCharacter = Convert.ToChar(Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);

            var version = applicationVersion.Split(thousandCharacter)[0];

            if (version.Contains('.')) { version = applicationVersion.Split('.')[0]; }

            return (OfficeVersions)Enum.ToObject(typeof(OfficeVersions), Convert.ToInt32(version, CultureInfo.InvariantCulture));
        }

        public static bool KeepUnsavedChanges(this IOfficeApplication application, IOfficeAppSettings officeAppSettings)
        {
            return application.IsValidVersion() && officeAppSettings.IsKeepUnsavedChangesEnabled(application.OfficeVersion, application.OfficeApplication);
        }

        /// <summary>
        /// Enum.ToObject accepts undefined numbers, so this confirms the parsed version is a named
        /// OfficeVersions value before the settings are consulted.
        /// </summary>
        public static bool IsValidVersion(this IOfficeApplication application)
        {
            return Enum.GetValues(typeof(OfficeVersions)).OfType<OfficeVersions>().Contains(application.OfficeVersion);
        }
    }
}

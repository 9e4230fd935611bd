using System;
using System.Globalization;

namespace ZentaNor.LDService.Common
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The UTC date (as stored) in ISO 8601, for the dashboard to show in the browser's time zone.
        /// </summary>
        public static string ToIsoString(this DateTime dateTimeUtc)
        {
            return DateTime.SpecifyKind(dateTimeUtc, DateTimeKind.Utc).ToString("o", CultureInfo.InvariantCulture);
        }

        public static string ToIsoString(this DateTime? dateTimeUtc)
        {
            return dateTimeUtc?.ToIsoString() ?? string.Empty;
        }
    }
}

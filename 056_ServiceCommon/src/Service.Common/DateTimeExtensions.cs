using System;
using System.Globalization;
using System.Linq;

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

        /// <summary>
        /// A duration as "1d 2h 3m 4s" without the leading zero units; null stays null.
        /// </summary>
        public static string ToHumanDuration(this TimeSpan? duration)
        {
            if (duration == null)
            {
                return null;
            }

            var value = duration.Value.Duration();
            var parts = new[] { (value.Days, "d"), (value.Hours, "h"), (value.Minutes, "m"), (value.Seconds, "s") }
                .SkipWhile(part => part.Item1 == 0)
                .Select(part => part.Item1 + part.Item2)
                .ToArray();
            return parts.Length == 0 ? "0s" : string.Join(" ", parts);
        }
    }
}

/*
 * Formats a DateTime as an RFC 822 style string whose zone suffix comes from the machine's current
 * UTC offset, not from the date being formatted.
 */
using System;

namespace ZentaNor.Client.OutlookAddIn.Helpers
{
	public static class DateHelper
	{
		private const string RFC822_DATE_FORMAT = "ddd, dd MMM yyyy HH:mm:ss ";
		private const char ZERO = '0';

		public static string GetCurrentRfc822TimeZone()
		{
			var timeZoneOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
			var timeZoneInHours = timeZoneOffset.Hours;
			var timeZoneMinutes = Math.Abs(timeZoneOffset.Minutes).ToString().PadLeft(2, ZERO);

			// For negative offsets Hours is negative, so this first gives e.g. "+-5", and the
			// branch below rebuilds it: an offset of -05:30 yields "-05" plus "30", i.e. "-0530".
			var timeZoneString = "+" + timeZoneInHours.ToString().PadLeft(2, ZERO);
			if (timeZoneOffset < TimeSpan.Zero)
			{
				var absTimeZoneInHours = timeZoneInHours * -1;
				timeZoneString = "-" + absTimeZoneInHours.ToString().PadLeft(2, ZERO);
			}

			return (timeZoneString + timeZoneMinutes).PadRight(5, ZERO);
		}

		public static string ToRfc822(this DateTime date)
		{
			var timeZone = GetCurrentRfc822TimeZone();
			return date.ToString(RFC822_DATE_FORMAT + timeZone, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}

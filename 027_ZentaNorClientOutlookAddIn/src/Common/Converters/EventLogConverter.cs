using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Converters
{
	/// <summary>
	/// Reads the entry an Office application writes to the Application event log once it has loaded its add-ins
	/// ("Outlook loaded the following add-in(s):", then per add-in "Name: ..." ... "Boot Time (Milliseconds): ...").
	/// </summary>
	public static class EventLogConverter
	{
		private static readonly Regex AddInBootTime = new Regex(@"^\s*Name:\s*(?<name>[^\r\n]+?)\s*$(?:(?!^\s*Name:).)*?^\s*Boot Time \(Milliseconds\):\s*(?<time>\d+)",
			RegexOptions.Multiline | RegexOptions.Singleline);

		/// <summary>
		/// The boot time of each add-in the application named in the entry loaded, as "name: milliseconds" separated by "; ";
		/// empty when the entry is another application's.
		/// </summary>
		public static string GetBootTimeForApplication(string message, OfficeApplicationType application)
		{
			if (string.IsNullOrEmpty(message) || !message.TrimStart().StartsWith(application.ToString(), StringComparison.OrdinalIgnoreCase))
			{
				return string.Empty;
			}

			var bootTimes = new List<string>();
			foreach (Match match in AddInBootTime.Matches(message))
			{
				bootTimes.Add(match.Groups["name"].Value + ": " + match.Groups["time"].Value);
			}

			return string.Join("; ", bootTimes);
		}
	}
}

/*
 * String helpers: single-character Split and Join overloads that wrap the framework's string-array
 * forms, and a guard that runs an action only for non-blank strings.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Helpers
{
	public static class StringExtensions
	{
		[NotNull]
		public static string[] Split([NotNull] this string source, char separator, StringSplitOptions options)
		{
			return source.Split(new[] { separator }, options);
		}

		[NotNull]
		public static string Join([NotNull] this IEnumerable<string> source, char separator)
		{
			return string.Join(separator.ToString(), source);
		}

		public static void IsNullOrWhitespaceCheck([CanBeNull] this string stringValue, [NotNull] Action<string> actionToExecute)
		{
			// Null, empty and whitespace-only values skip the action entirely.
			if (string.IsNullOrWhiteSpace(stringValue))
			{
				return;
			}
			actionToExecute(stringValue);
		}
	}
}

/*
 * Doubles each single quote, so a value can sit inside a quoted SQL literal.
 */
using JetBrains.Annotations;

namespace ZentaNor.SyncClient.Common.Helpers
{
	internal static class MigrationHelper
	{
		[NotNull]
		public static string SqlEscape([NotNull] this string value)
		{
			return value.Replace("'", "''");
		}
	}
}

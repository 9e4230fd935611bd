using System;
using System.Collections.Generic;

namespace ZentaNor.Client.Presentation.Extensions
{
    public static class LongExtensions
    {
        /// <summary>
        ///     Converts a bytesize to a human readable format. e.g : 100 => 100 B, 1536 => 1.5 KB, 15000 => 14.6 KB
        /// </summary>
        public static string ToFileSize(this long bytes)
        {
            List<string> suffix = new List<string> { "B", "KB", "MB", "GB", "TB", "PB", "EB" };

            // The log of zero is negative infinity, so zero needs its own branch.
            if (bytes == 0)
            {
                return "0 " + suffix[0];
            }

            // The exponent picks the unit: 1536 gives log1024 ≈ 1.06, so i = 1, and 1536 / 1024 =
            // 1.5 gives "1.5 KB".
            int    i = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
            double s = Math.Round(bytes / Math.Pow(1024, i), 1);
            return $"{s} {suffix[i]}";
        }
    }
}

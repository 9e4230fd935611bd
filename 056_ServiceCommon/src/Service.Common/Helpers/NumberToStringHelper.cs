/*
 * Formats numbers for display with comma grouping and up to two decimals.
 */
namespace ZentaNor.LDService.Common.Helpers
{
    public static class NumberToStringHelper
    {
        private static readonly string[] sizeSuffixes =
        {
            "bytes", "KB", "MB", "GB"
        };

        public static string ToByteSize(long bytes)
        {
            var order = 0;
            var resultSize = (double)bytes;
            do
            {
                // Divides at least once, and the loop stops at GB: 500 gives "0.49 KB", 1536 gives
                // "1.5 KB", and 2 TB gives "2,048 GB".
                resultSize /= 1024;
                order++;
            } while (resultSize >= 1024 && order + 1 < sizeSuffixes.Length);

            return $"{resultSize:#,#0.##} {sizeSuffixes[order]}";
        }

        public static string ToString(long number)
        {
            // Below one million the number is only grouped, so 999999 gives "999,999"; 2500000
            // gives "2.5 Million".
            if (number < 1000000)
            {
                return number.ToString("#,#0");
            }

            var resultSize = (double)number;
            return $"{resultSize/1000000:#,#0.##} Million";
        }
    }
}

/*
 * Compares two DateTime values either at whole-second precision or within a tolerance supplied by
 * the caller.
 */
using System;

namespace ZentaNor.SyncClient.Common
{
    public static class DateComparerHelper
    {
        public static int CompareWithoutMilliseconds(DateTime dt1, DateTime dt2)
        {
            // Rebuilding from components drops sub-second ticks, so 10:00:05.900 and 10:00:05.100
            // compare as 0.
            dt1 = new DateTime(dt1.Year, dt1.Month, dt1.Day, dt1.Hour, dt1.Minute, dt1.Second);
            dt2 = new DateTime(dt2.Year, dt2.Month, dt2.Day, dt2.Hour, dt2.Minute, dt2.Second);

            return dt1.CompareTo(dt2);
        }

        /// <summary>
        /// The comparison is strict: a difference exactly equal to the tolerance counts as unequal.
        /// </summary>
        public static bool AreEqualWithTolerance(DateTime dt1, DateTime dt2, TimeSpan tolerance) => 
            Math.Abs(dt1.Subtract(dt2).TotalMilliseconds) < tolerance.TotalMilliseconds;
    }
}

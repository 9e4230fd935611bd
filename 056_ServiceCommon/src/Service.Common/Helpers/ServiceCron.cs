/*
 * Builds five-field cron strings (minute, hour, day, month, weekday) anchored at the current UTC
 * minute and hour, so a schedule's first run lines up with the time it was created.
 */
using System;
using EnsureThat;

namespace ZentaNor.LDService.Common.Helpers
{
    public static class ServiceCron
    {
        public static string Hourly()
        {
            var minute = CurrentMinute();
            return $"{minute} * * * *";
        }

        public static string Daily(int hour, int minute)
        {
            EnsureArg.IsInRange(hour, 0, 23, nameof(hour));
            EnsureArg.IsInRange(minute, 0, 59, nameof(minute));
            return $"{minute} {hour} * * *";
        }

        public static string Daily()
        {
            var minute = CurrentMinute();
            return Daily(DateTime.UtcNow.Hour, minute);
        }

        public static string HalfAnHourInterval()
        {
            var minute = CurrentMinute() % 30;
            // At minute 47, 47 % 30 is 17, giving "17-59/30 * * * *", which runs at minutes 17 and
            // 47.
            return $"{minute}-59/30 * * * *";
        }

        public static string HourInterval(int interval)
        {
            EnsureArg.IsInRange(interval, 0, 23, nameof(interval));
            var minute = CurrentMinute();
            var hour = GetHourOffset(interval);
            // With interval 6 at 14:25 UTC the offset is 14 % 6 = 2, giving "25 2-23/6 * * *":
            // runs at 02:25, 08:25, 14:25 and 20:25.
            return $"{minute} {hour}-23/{interval} * * *";
        }

        private static int GetHourOffset(int interval)
        {
            return DateTime.UtcNow.Hour % interval;
        }

        private static int CurrentMinute()
        {
            return DateTime.UtcNow.Minute;
        }
    }
}

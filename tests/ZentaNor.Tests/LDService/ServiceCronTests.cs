/*
 * Checks the cron strings ServiceCron builds: a fixed daily time, interval schedules anchored on
 * the current UTC minute and hour, and refusal of an hour or minute outside a day.
 */
using System;
using Xunit;
using ZentaNor.LDService.Common.Helpers;

namespace ZentaNor.Tests.LDService
{
    // Job E3: the schedules of the recurring jobs.
    public class ServiceCronTests
    {
        [Fact]
        public void SchedulesAreCronExpressionsAtTheGivenTimes()
        {
            Assert.Equal("30 6 * * *", ServiceCron.Daily(6, 30));

            // The expected patterns use the same clock; for example, at 13:07 UTC an interval of 4
            // gives "7 1-23/4 * * *" and the half-hour schedule gives "7-59/30 * * * *".
            var minute = DateTime.UtcNow.Minute;
            Assert.Matches($@"^{minute} {DateTime.UtcNow.Hour % 4}-23/4 \* \* \*$", ServiceCron.HourInterval(4));
            Assert.Matches($@"^{minute % 30}-59/30 \* \* \* \*$", ServiceCron.HalfAnHourInterval());
        }

        [Fact]
        public void ATimeOutOfTheDayIsRefused()
        {
            Assert.ThrowsAny<ArgumentException>(() => ServiceCron.Daily(24, 0));
            Assert.ThrowsAny<ArgumentException>(() => ServiceCron.Daily(0, 60));
        }
    }
}

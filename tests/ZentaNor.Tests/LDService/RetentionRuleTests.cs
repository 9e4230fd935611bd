/*
 * Checks BaseRetentionJob.IsRetentionRequired. Each case builds one entry for a single cabinet,
 * holding a record count and the time of its oldest update. It pairs that entry with a period and
 * amount policy and reads whether cleaning is required at a fixed instant.
 */
using System;
using Xunit;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.SyncService.Jobs.Maintenance.Retention;

namespace ZentaNor.Tests.LDService
{
    // Job E3: which cabinets' logs and synchronization sessions the retention jobs clean.
    public class RetentionRuleTests
    {
        /// <summary>
        /// A fixed UTC instant serves both as the job's current time and as the base for each
        /// entry's age, so the results never depend on when the tests run.
        /// </summary>
        private static readonly DateTime now = new DateTime(2024, 6, 30, 12, 0, 0, DateTimeKind.Utc);

        private static bool Cleaned(int count, int ageDays, int period, int amount) =>
            BaseRetentionJob.IsRetentionRequired(new BaseRetentionJob.Entry { CabinetId = "NG-ABCDEFGH", Count = count, MinUpdatedUtc = now.AddDays(-ageDays) },
                new RetentionPolicy { Period = period, Amount = amount }, now);

        [Fact]
        public void RecordsPastTheAmountOrOlderThanThePeriodAreCleaned()
        {
            // Both limits are inclusive: 1000 records against an amount of 1000, or exactly 14
            // days against a period of 14, is not cleaned, while one more of either is.
            Assert.False(Cleaned(count: 1000, ageDays: 14, period: 14, amount: 1000));
            Assert.True(Cleaned(count: 1001, ageDays: 1, period: 14, amount: 1000));
            Assert.True(Cleaned(count: 10, ageDays: 15, period: 14, amount: 1000));
        }

        [Fact]
        public void AZeroPeriodOrAmountSetsThatLimitOff()
        {
            // Zero switches a limit off rather than meaning keep nothing: 400 days under period 0,
            // or 5000 records under amount 0, is not cleaned.
            Assert.False(Cleaned(count: 10, ageDays: 400, period: 0, amount: 1000));
            Assert.False(Cleaned(count: 5000, ageDays: 1, period: 14, amount: 0));
        }
    }
}

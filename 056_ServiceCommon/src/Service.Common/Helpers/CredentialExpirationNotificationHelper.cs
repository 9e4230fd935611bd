/*
 * Flags a refresh token as about to expire when it was updated more than about 351 days ago. The
 * threshold is now minus one year plus 14 days, in UTC. For example, an update 360 days ago gives
 * true, and one 300 days ago gives false.
 */
using System;

namespace ZentaNor.LDService.Common.Helpers
{
    public static class CredentialExpirationNotificationHelper
    {
        public static bool IsAboutToExpire(this DateTime refreshTokenUpdatedUtc)
        {
            return refreshTokenUpdatedUtc < GetExpirationNotificationDateTimeUtc();
        }

        public static DateTime GetExpirationNotificationDateTimeUtc()
        {
            const int oneMonthMaxLifetimePeriodDays = 14;
            var d = DateTime.UtcNow;
            d = d.AddYears(-1);

            // returns oneMonthMaxLifetimePeriodDays days later
            return d.AddDays(oneMonthMaxLifetimePeriodDays);
        }
    }
}

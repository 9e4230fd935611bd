/*
 * Puts the system clock behind IDateTimeHelper so callers can read the local date, the local time
 * and UTC ticks through an injectable interface.
 */
using System;
using System.Runtime.CompilerServices;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class DateTimeHelper : IDateTimeHelper
    {
        public DateTime Today
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return DateTime.Today; }
        }

        public long GetCurrentUtcTicks()
        {
            return DateTime.UtcNow.Ticks;
        }

        public long ConvertUTCToLocalTicks(long utcTicks)
        {
            // The ticks are tagged UTC before ToLocalTime, so the machine's time zone offset is
            // applied and the returned ticks are local clock ticks.
            var date = new DateTime(utcTicks, DateTimeKind.Utc);
            date = date.ToLocalTime();
            return date.Ticks;
        }

        public DateTime GetCurrentDate()
        {
            return DateTime.Now;
        }
    }
}

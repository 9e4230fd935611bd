/*
 * Clock access behind an interface: ticks are long values, with a UTC-to-local tick conversion.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IDateTimeHelper
    {
        DateTime Today { get; }
        long GetCurrentUtcTicks();
        long ConvertUTCToLocalTicks(long utcTicks);
        DateTime GetCurrentDate();
    }
}

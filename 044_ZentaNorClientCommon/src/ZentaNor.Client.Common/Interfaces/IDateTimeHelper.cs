/*
 * Contract for reading today's date and converting UTC ticks to local ticks.
 */
using System;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IDateTimeHelper
    {
        DateTime Today { get; }

        long ConvertUTCToLocalTicks(long UTCTicks);
    }
}

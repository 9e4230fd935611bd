/*
 * Search instance bit flags; only bit 0, UtcTimes, is defined.
 */
using System;

namespace ZentaNor.Rest.Contracts.Enums.V2
{
    [Flags]
    public enum SearchInstanceFlags
    {
        None = 0,
        UtcTimes = 1 << 0,
    }
}

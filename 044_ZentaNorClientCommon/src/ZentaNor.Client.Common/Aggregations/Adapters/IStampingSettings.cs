/*
 * Adds read-write stamping settings to IBaseSettings; OnConflictDefaultBehaviorSetting is
 * nullable, so it can hold null besides DoNothing and Resolve, and reading Value while it is null
 * throws.
 */
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IStampingSettings : IBaseSettings
    {
        bool DontShowStampConflictDialog { get; set; }

        OnConflictBehavior? OnConflictDefaultBehaviorSetting { get; set; }

        string StampingFormat { get; set; }

        StampLocation StampingLocationSetting { get; set; }
    }
}

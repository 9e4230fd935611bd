/*
 * Stamping settings: suppressing the stamp conflict dialog, an optional default conflict behavior,
 * the stamp format string, and the stamp location.
 */
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IStampingSettings : IBaseSettings
    {            
        bool DontShowStampConflictDialog { get; set; }
        OnConflictBehavior? OnConflictDefaultBehaviorSetting { get; set; }
        string StampingFormat { get; set; }
        StampLocation StampingLocationSetting { get; set; }
    }
}

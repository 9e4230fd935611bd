/*
 * Settings contract that holds the Outlook navigation pane region state as a read-write property.
 */
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IOutlookViewSettings : IBaseSettings
    {
        RegionStates OutlookNavigationPaneRegionStateSetting { get; set; }
    }
}

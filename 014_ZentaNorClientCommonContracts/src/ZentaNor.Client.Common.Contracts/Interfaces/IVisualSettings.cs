/*
 * Read-write visual feature flags for extended Outlook features, folder view updates, document
 * comparison, secured link delivery and MIP, plus an optional default Outlook save-selected-item
 * type.
 */
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IVisualSettings : IBaseSettings
    {
        bool ShowExtOutlookFeatures { get; set; }

        bool AllowFolderViewUpdate { get; set; }

        bool ShowCompareDocuments { get; set; }

        bool DeliverSecuredLinkEnabled { get; set; }
        EmailSelectedSaveTypes?  OutlookDefaultSaveSelectedItemSetting { get; set; }

        bool MIPEnabled { get; set; }
    }
}

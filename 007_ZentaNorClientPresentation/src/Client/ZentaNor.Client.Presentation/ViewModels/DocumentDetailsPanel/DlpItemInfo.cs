/*
 * Holds the header, tooltip and automation id for one entry in a list. It is built either from an
 * entry record, whose description becomes the tooltip, or from a plain string.
 */
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel
{
    public class DlpItemInfo
    {
        public DlpItemInfo(DlpEntryInfo entryInfo, string automationId)
        {
            AutomationId = automationId;
            ItemToolTip = entryInfo.Description;
            ItemHeader = Helpers.DlpHelper.GetDlpEntryDisplayString(entryInfo);
        }

        public DlpItemInfo(string itemHeader, string automationId)
        {
            // The one string serves as both the header and the tooltip.
            ItemHeader = ItemToolTip = itemHeader;
            AutomationId = automationId;
        }

        public string ItemHeader { get; private set; }

        public string ItemToolTip { get; private set; }

        public string AutomationId { get; set; }
    }
}

using Microsoft.Office.Interop.Outlook;

namespace ZentaNor.Client.OutlookAddIn.Messages
{
    /// <summary>The recent documents of the explorer panels are to be read again (an item was attached or saved).</summary>
    public class ReloadRecentDocumentsMessage
    {
    }

    /// <summary>A quick file of the selected e-mails to a recent location has started; the navigation tree shows itself busy.</summary>
    public class QuickFileProcessStartedMessage
    {
    }

    /// <summary>A quick file has ended.</summary>
    public class QuickFileProcessFinishedMessage
    {
    }

    /// <summary>Another item was selected in an Outlook explorer.</summary>
    public class SelectedItemChangeMessage
    {
        public Explorer Explorer { get; set; }

        public bool ForceClearSuggestedLocations { get; set; }
    }
}

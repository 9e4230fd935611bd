using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts.Models;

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

    /// <summary>Outlook items are being saved to ZentaNor locations (AddinUtilities2 tells its COM callers of a single e-mail's filing).</summary>
    public class SavingProcessInitializedMessage
    {
        public SavingProcessInitializedMessage(IList<IOutlookDocumentForSaving> outlookDocumentsForSaving, IList<LocationModel> savingLocations)
        {
            OutlookDocumentsForSaving = outlookDocumentsForSaving;
            SavingLocations = savingLocations;
        }

        public IList<IOutlookDocumentForSaving> OutlookDocumentsForSaving { get; }

        public IList<LocationModel> SavingLocations { get; }
    }

    /// <summary>
    /// The first stage of an Outlook item's save is over: the item's content is out of Outlook, so the
    /// add-in may release the item while the upload goes on (OutlookAddIn.ShowSaveDialog waits for it).
    /// </summary>
    public class FirstStageCompletedMessage
    {
        public FirstStageCompletedMessage(IOutlookDocumentForSaving document, string operationId)
        {
            Document = document;
            OperationId = operationId;
        }

        public IOutlookDocumentForSaving Document { get; }

        public string OperationId { get; }
    }

    /// <summary>Another item was selected in an Outlook explorer.</summary>
    public class SelectedItemChangeMessage
    {
        public Explorer Explorer { get; set; }

        public bool ForceClearSuggestedLocations { get; set; }
    }
}

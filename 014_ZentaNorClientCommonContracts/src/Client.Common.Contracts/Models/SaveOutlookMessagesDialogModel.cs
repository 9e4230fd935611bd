/*
 * Holds the items to save, each keyed to its attachment list, plus the user's chosen documents and
 * locations. Clone copies the dictionary and both selection lists into new containers, while the
 * documents, attachment lists and locations themselves stay shared with the source.
 */
using System.Linq;

namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Collections;
    using System.Collections.Generic;
    using ZentaNor.Client.Common.Contracts.Interfaces;

    public class SaveOutlookMessagesDialogModel
    {
        public SaveOutlookMessagesDialogModel(Dictionary<IDocument, IList<IDocument>> outlookItemsWithAttachments)
        {
            this.OutlookItemsWithAttachments = outlookItemsWithAttachments;
        }

        public Dictionary<IDocument, IList<IDocument>> OutlookItemsWithAttachments { get; set; }

        public IList<IDocument> SelectedDocuments { get; set; }

        public IList<LocationModel> SelectedLocations { get; set; }

        public SaveOutlookMessagesDialogModel Clone()
        {
            // ToDictionary throws if OutlookItemsWithAttachments is null; a null selection list
            // stays null in the copy.
            return new SaveOutlookMessagesDialogModel(this.OutlookItemsWithAttachments.ToDictionary(x => x.Key, x=>x.Value))
                {
                    SelectedDocuments = this.SelectedDocuments == null ? null : new List<IDocument>(this.SelectedDocuments),
                    SelectedLocations = this.SelectedLocations == null ? null : new List<LocationModel>(this.SelectedLocations)
                };
        }
    }
}

/*
 * Maps each message document to its attachment documents and records which documents and locations
 * are selected.
 */
using ZentaNor.Client.Common.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.Client.Common.Models
{
    public class SaveOutlookMessagesDialogModel
    {
        public SaveOutlookMessagesDialogModel(Dictionary<IDocument, IList<IDocument>> outlookItemsWithAttachments)
        {
            OutlookItemsWithAttachments = outlookItemsWithAttachments;
        }

        public Dictionary<IDocument, IList<IDocument>> OutlookItemsWithAttachments { get; set; }

        public IList<IDocument> SelectedDocuments { get; set; }

        public IList<LocationModel> SelectedLocations { get; set; }

        /// <summary>
        /// Copies the dictionary and both selection lists into new containers, so adding or
        /// removing entries on the clone leaves this instance unchanged. The IDocument keys, the
        /// attachment lists and the LocationModel items are shared. Null selections stay null, and
        /// a null dictionary throws in ToDictionary.
        /// </summary>
        public SaveOutlookMessagesDialogModel Clone()
        {
            return new SaveOutlookMessagesDialogModel(OutlookItemsWithAttachments.ToDictionary(x => x.Key, x => x.Value))
            {
                SelectedDocuments = this.SelectedDocuments == null ? null : new List<IDocument>(this.SelectedDocuments),
                SelectedLocations = this.SelectedLocations == null ? null : new List<LocationModel>(this.SelectedLocations),
            };
        }
    }
}

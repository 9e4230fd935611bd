/*
 * Bundles what is needed to report a save, import or check-in result: the sender, whether to raise
 * an event, the original file name and the server profile, plus the result object and matching
 * callback for each of the three operations.
 */
using System.Collections.Generic;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.Common.Models
{
    public class PopulateApiSaveResultData
    {
        public object EventSender { get; set; }

        public bool RaiseEvent { get; set; }

        public string OriginalFileName { get; set; }

        public List<ProfileAttribute> ServerDocumentProfile { get; set; }

        public ISaveResult SaveDocumentResult { get; set; }

        public SaveResultEventHandler SaveCallBack { get; set; }

        public DocumentImportedEventHandler ImportCallBack { get; set; }

        public IImportDocumentRequest ImportRequest { get; set; }

        public IImportDocumentsResultCollection ImportResultsCollection { get; set; }

        public ICheckInResult CheckInResult { get; set; }

        public CheckInResultEventHandler CheckInCallBack { get; set; }
    }
}

/*
 * Bundles what is needed to report an API save outcome. It holds the event sender, a flag for
 * whether to raise an event, the original file name and the server profile. It then pairs result
 * objects with their callback delegates for save, import, check-in, sub-versioning save, the
 * second import request form and new-version upload. The class has no logic of its own, so any
 * combination of these members may be set or left null.
 */
using ZentaNor.Client.COM.Interfaces;
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Models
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

        public ISaveWithSubVersioningResult SaveWithSubVersioningResult { get; set; }

        public SaveWithSubVersioningResultEventHandler SaveWithSubVersioningCallBack { get; set; }

        public IImportDocumentRequest2 ImportRequest2 { get; set; }

        public DocumentImportedEvent3Handler ImportCallback3 { get; set; }

        public IImportDocumentsResultCollection2 ImportDocumentsResultCollection2 { get; set; }

        public IDocumentNewVersionUploadDto DocumentNewVersionUploadDto { get; set; }

        public DocumentNewVersionUploadFinishedHandler DocumentNewVersionUploadFinishedHandler { get; set; }

        public IDocumentsNewVersionUploadResultCollection DocumentsNewVersionUploadResultCollection { get; set; }
    }
}

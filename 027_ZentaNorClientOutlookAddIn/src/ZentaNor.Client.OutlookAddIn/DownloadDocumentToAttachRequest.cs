using System.Collections.Generic;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.OutlookAddIn.Interfaces;

namespace ZentaNor.Client.OutlookAddIn
{
    /// <summary>
    /// A document version, or an attachment of a document, to obtain and attach to the e-mails of its owners.
    /// </summary>
    public class DownloadDocumentToAttachRequest : DownloadDocumentRequest
    {
        public DownloadDocumentToAttachRequest(StorageItemVersionInfo document, StorageItemAttacmentInfo attachment = null)
            : base(document, ObtainProcessInitializedPlace.OutlookAttachDialog, false)
        {
            Attachment = attachment;
        }

        public StorageItemAttacmentInfo Attachment { get; }

        public List<IAttachmentsContainer> Owners { get; } = new List<IAttachmentsContainer>();

        public EmailNdAttachmentMetaData EmailNdAttachmentMetaData { get; set; }
    }
}

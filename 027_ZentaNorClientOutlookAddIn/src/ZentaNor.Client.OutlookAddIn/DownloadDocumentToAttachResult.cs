using System;
using System.Collections.Generic;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.OutlookAddIn.Interfaces;

namespace ZentaNor.Client.OutlookAddIn
{
    /// <summary>
    /// The local copy of a document to attach, with the e-mails (their attachments containers) that asked for it;
    /// without a local file nothing was obtained.
    /// </summary>
    public class DownloadDocumentToAttachResult : DownloadDocumentResult, IDisposable
    {
        public DownloadDocumentToAttachResult(
            List<IAttachmentsContainer> owners,
            string identifier,
            string fileName,
            string localFileName,
            EmailNdAttachmentMetaData emailNdAttachmentMetaData,
            int? versionNumber = null,
            string versionLabel = null)
            : base(identifier, fileName, localFileName, version: versionNumber, versionLabel: versionLabel, isDownloaded: !string.IsNullOrEmpty(localFileName))
        {
            Owners = owners;
            EmailNdAttachmentMetaData = emailNdAttachmentMetaData;
        }

        public DownloadDocumentToAttachResult(List<IAttachmentsContainer> owners, DownloadDocumentResult result, EmailNdAttachmentMetaData emailNdAttachmentMetaData)
            : base(result)
        {
            Owners = owners;
            EmailNdAttachmentMetaData = emailNdAttachmentMetaData;
        }

        public List<IAttachmentsContainer> Owners { get; }

        public EmailNdAttachmentMetaData EmailNdAttachmentMetaData { get; }

        /// <summary>Lets go of the e-mails once the document is attached to them.</summary>
        public void Dispose()
        {
            Owners.Clear();
        }
    }
}

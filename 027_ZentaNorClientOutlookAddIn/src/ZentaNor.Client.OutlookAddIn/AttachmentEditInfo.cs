using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.OutlookAddIn
{
    /// <summary>
    /// An attachment saved to a local file so that the add-in can rename, zip, convert or detach it
    /// (written from OutlookAddIn.SaveAttachment and OutlookAddIn.AttachmentsLogic, which fill and read it).
    /// </summary>
    public class AttachmentEditInfo
    {
        public string DisplayName { get; set; }

        public string LocalFileName { get; set; }

        public Attachment OriginalAttachment { get; set; }

        public int OriginalItemIndex { get; set; }

        public string OriginalAttachmentName { get; set; }

        public List<EmailNdAttachmentMetaData> OriginalAttachmentMetaData { get; set; }

        public int DesiredAttachmentIndex { get; set; }

        public bool IsDetached { get; set; }

        public bool ShouldBeConvertedToPdf { get; set; }

        /// <summary>The PDF the attachment was converted to, attached in its place.</summary>
        public string PDFLocalFileName { get; set; }
    }
}

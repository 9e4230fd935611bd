/*
 * Holds what an attachment upload needs to know. The user and local path go to the base class, and
 * the document and attachment details are fixed at construction for the uploader to read.
 */
namespace ZentaNor.Client.BusinessLogic.Uploading
{
    /// <summary>
    /// An echoed attachment of a document, queued for upload
    /// </summary>
    public class DocumentAttachmentUploadObject : BaseUploadObject
    {
        public DocumentAttachmentUploadObject(string userId, string documentId, string attachmentName, string attachmentExtension,
            string attachmentDescription, string localPath, string attachmentType)
            : base(userId, localPath, false)
        {
            DocumentId = documentId;
            AttachmentName = attachmentName;
            AttachmentExtension = attachmentExtension;
            AttachmentDescription = attachmentDescription;
            AttachmentType = attachmentType;
        }

        /// <summary>
        /// Attachments are written to a document rather than into a cabinet, so no cabinet id is
        /// given.
        /// </summary>
        public override string CabinetId => null;

        public string DocumentId { get; }

        public string AttachmentName { get; }

        public string AttachmentExtension { get; }

        public string AttachmentDescription { get; }

        public string AttachmentType { get; }

        /// <summary>
        /// Name and extension are joined with a dot, so Report and pdf give Report.pdf; an empty
        /// extension still leaves a trailing dot.
        /// </summary>
        public string AttachmentNameWithExtension => $"{AttachmentName}.{AttachmentExtension}";
    }
}

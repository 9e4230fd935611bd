/*
 * Reports an upload outcome for one document version and local file. It includes whether the
 * upload succeeded and whether the document was deleted.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class DocumentUploadedMessage
    {
        public bool IsSuccessful { get; set; }

        public bool IsDeleted { get; set; }

        public string DocumentId { get; set; }

        public int DocumentVersion { get; set; }

        public string LocalFileName { get; set; }
    }
}

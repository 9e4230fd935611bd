/*
 * An immutable reference to one document version, with an optional attachment id; the constructor
 * sets every value once and nothing changes them afterwards.
 */
namespace ZentaNor.NdClick.Contracts.Models
{
    public class DocumentDownloadRequest
    {
        public DocumentDownloadRequest(string documentId, int documentNumber, int version, string attachmentId)
        {
            DocumentId = documentId;
            DocumentNumber = documentNumber;
            Version = version;
            AttachmentId = attachmentId;
        }

        public string DocumentId { get; }

        public int DocumentNumber { get; }

        public int Version { get; }

        public string AttachmentId { get; }

        /// <summary>
        /// Joins the four values with "|" in constructor order; a null AttachmentId prints as
        /// empty, so ("D", 12, 3, null) gives "D|12|3|".
        /// </summary>
        public override string ToString()
        {
            return $"{DocumentId}|{DocumentNumber}|{Version}|{AttachmentId}";
        }
    }
}

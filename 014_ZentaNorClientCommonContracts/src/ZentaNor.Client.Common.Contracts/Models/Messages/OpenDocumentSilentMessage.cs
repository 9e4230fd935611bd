/*
 * Mutable message with a document id and an optional version. HasDocumentId is false for null or
 * empty ids.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class OpenDocumentSilentMessage
    {
        public string DocumentId { get; set; }

        public int? DocumentVersion { get; set; }

        public bool HasDocumentId => !string.IsNullOrEmpty(DocumentId);
    }
}

/*
 * Identifies a document that could not be found, for the notification area's document list. It
 * gives the ID, identifier, optional version, name, extension and version label.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class DocumentDoesNotExistMessage : NotificationArea.IDocumentListMessage
    {
        public string DocumentId { get; set; }

        public string Identifier { get; set; }

        public int? DocumentVersion { get; set; }

        public string DocumentName { get; set; }

        public string DocumentExtension { get; set; }

        public string DocumentVersionLabel { get; set; }
    }
}

/*
 * Mutable IDocumentListMessage holding a document id and an integer version.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public class DocumentDeletedFromEchoMessage : IDocumentListMessage
    {
        public string DocumentId { get; set; }
        public int Version { get; set; }
    }
}

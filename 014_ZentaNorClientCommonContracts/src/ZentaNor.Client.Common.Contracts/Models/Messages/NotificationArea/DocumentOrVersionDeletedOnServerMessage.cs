/*
 * Message reporting a document id, an optional version number and whether to show an error. All
 * three are set only by the constructor, and a null version number is stored as null.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public class DocumentOrVersionDeletedOnServerMessage : IDocumentListMessage
    {
        public DocumentOrVersionDeletedOnServerMessage(string documentId, int? versionNumber, bool showErrorMessage)
        {
            DocumentId = documentId;
            VersionNumber = versionNumber;
            ShowErrorMessage = showErrorMessage;
        }


        public string DocumentId { get; private set; }
        public int? VersionNumber { get; private set; }
        public bool ShowErrorMessage { get; private set; }
    }
}

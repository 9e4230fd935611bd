/*
 * Marks a recent-documents entry as no longer present in the Echo folder once a deletion from
 * there is reported.
 */
using System.Linq;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter.MessageHandling
{
    public class DocumentDeletedFromEchoMessageHandler : IDocumentMessageHandler<DocumentDeletedFromEchoMessage>
    {
        private readonly IRecentDocumentsDataSource recentDocumentDataSource;

        public DocumentDeletedFromEchoMessageHandler(IRecentDocumentsDataSource recentDocumentDataSource)
        {
            this.recentDocumentDataSource = recentDocumentDataSource;
        }

        public void Handle(DocumentDeletedFromEchoMessage message)
        {
            // Only the first entry in Entries matching both DocumentId and Version is flagged.
            // With no match the message has no effect, and other versions of the same document
            // keep their flag.
            var item = this.recentDocumentDataSource.Entries.FirstOrDefault(e => e.EnvelopeId == message.DocumentId && e.VersionNumber == message.Version);
            if (item != null)
            {
                item.ExistsInEchoFolder = false;
            }
        }
    }
}

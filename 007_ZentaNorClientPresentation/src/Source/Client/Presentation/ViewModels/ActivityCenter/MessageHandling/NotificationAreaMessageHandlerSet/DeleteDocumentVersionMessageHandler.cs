/*
 * Removes a recent-documents entry when a document version is deleted. Handle passes the message's
 * envelope id and version number straight to Entries.Delete, so what happens when no such entry
 * exists is up to that collection.
 */
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter.MessageHandling
{
    public class DeleteDocumentVersionMessageHandler: IDocumentMessageHandler<DeleteDocumentVersionMessage>
    {
        private readonly IRecentDocumentsDataSource recentDocumentDataSource;

        public DeleteDocumentVersionMessageHandler(IRecentDocumentsDataSource recentDocumentDataSource)
        {
            this.recentDocumentDataSource = recentDocumentDataSource;
        }

        public void Handle(DeleteDocumentVersionMessage message)
        {
            this.recentDocumentDataSource.Entries.Delete(message.EnvelopeId, message.VersionNumber);
        }
    }
}

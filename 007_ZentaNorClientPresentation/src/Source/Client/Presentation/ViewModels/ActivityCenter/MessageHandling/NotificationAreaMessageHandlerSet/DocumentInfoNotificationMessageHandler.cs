/*
 * Forwards document-level info notifications to the view model the data source returns for the
 * message's envelope id.
 */
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter.MessageHandling
{
    public class DocumentInfoNotificationMessageHandler: IDocumentMessageHandler<DocumentInfoNotificationMessage>
    {
        private readonly IRecentDocumentsDataSource recentDocumentsDataSource;

        public DocumentInfoNotificationMessageHandler(IRecentDocumentsDataSource recentDocumentsDataSource)
        {
            this.recentDocumentsDataSource = recentDocumentsDataSource;
        }

        public void Handle(DocumentInfoNotificationMessage message)
        {
            // The lookup uses the envelope id alone, with no version number, and a null result
            // means the message is dropped without effect.
            var documentVersionNotificationViewModel = this.recentDocumentsDataSource.GetDocumentViewModel(message.EnvelopeId);
            documentVersionNotificationViewModel?.ProcessMessage(message);
        }
    }
}

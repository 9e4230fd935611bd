/*
 * Delivers each open-state message twice: first to the view model from GetOpenStateViewModel, then
 * to the matching recent-documents entry in OriginalCollection, if one exists.
 */
using System.Linq;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter.MessageHandling
{
    public class VersionOpenStateMessageHandler: IDocumentMessageHandler<IVersionOpenStateMessage>
    {
        private readonly IRecentDocumentsDataSource recentDocumentsDataSource;

        public VersionOpenStateMessageHandler(IRecentDocumentsDataSource recentDocumentsDataSource)
        {
            this.recentDocumentsDataSource = recentDocumentsDataSource;
        }

        public void Handle(IVersionOpenStateMessage message)
        {
            var documentVersionNotificationViewModel =
                this.recentDocumentsDataSource.GetOpenStateViewModel(message.EnvelopeId, message.VersionNumber);
            // ProcessMessage is called without a null check, so GetOpenStateViewModel must return
            // a model. A null result throws before the entry below is updated.
            documentVersionNotificationViewModel.ProcessMessage(message);

            // This second step is optional: when no entry matches the envelope id and version
            // number, it is skipped.
            this.recentDocumentsDataSource.Entries.OriginalCollection.FirstOrDefault(
                e => e.EnvelopeId == message.EnvelopeId && e.VersionNumber == message.VersionNumber)?.ProcessMessage(message);
        }
    }
}

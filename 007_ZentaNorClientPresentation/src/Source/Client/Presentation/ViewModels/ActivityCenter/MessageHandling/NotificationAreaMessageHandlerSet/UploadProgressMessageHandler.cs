/*
 * Routes upload-progress notifications to the recent-documents entry with the same envelope id and
 * version number.
 */
using System.Linq;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter.MessageHandling
{
    public class UploadProgressMessageHandler : IDocumentMessageHandler<VersionUploadProgressNotificationMessage>
    {
        private readonly IRecentDocumentsDataSource recentDocumentDataSource;

        public UploadProgressMessageHandler(IRecentDocumentsDataSource recentDocumentDataSource)
        {
            this.recentDocumentDataSource = recentDocumentDataSource;
        }

        public void Handle(VersionUploadProgressNotificationMessage message)
        {
            // Searches OriginalCollection and forwards the message to the first match's
            // ProcessMessage. With no match the null-conditional call skips it, so progress for
            // unlisted versions is dropped silently.
            this.recentDocumentDataSource.Entries.OriginalCollection.FirstOrDefault(
                e => e.EnvelopeId == message.EnvelopeId && e.VersionNumber == message.VersionNumber)?.ProcessMessage(message);
        }
    }
}

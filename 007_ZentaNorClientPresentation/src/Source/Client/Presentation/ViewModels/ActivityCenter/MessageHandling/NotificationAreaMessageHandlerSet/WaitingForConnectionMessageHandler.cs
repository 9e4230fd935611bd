/*
 * Forwards waiting-for-connection state messages to the recent-documents entry with the same
 * envelope id and version number.
 */
using System.Linq;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter.MessageHandling
{
    public class WaitingForConnectionMessageHandler : IDocumentMessageHandler<VersionWaitingForConnectionStateMessage>
    {
        private readonly IRecentDocumentsDataSource recentDocumentDataSource;

        public WaitingForConnectionMessageHandler(IRecentDocumentsDataSource recentDocumentDataSource)
        {
            this.recentDocumentDataSource = recentDocumentDataSource;
        }

        public void Handle(VersionWaitingForConnectionStateMessage message)
        {
            // Looks in OriginalCollection and calls ProcessMessage on the first match only. If
            // none matches, the message is ignored.
            this.recentDocumentDataSource.Entries.OriginalCollection.FirstOrDefault(
                e => e.EnvelopeId == message.EnvelopeId && e.VersionNumber == message.VersionNumber)?.ProcessMessage(message);
        }
    }
}

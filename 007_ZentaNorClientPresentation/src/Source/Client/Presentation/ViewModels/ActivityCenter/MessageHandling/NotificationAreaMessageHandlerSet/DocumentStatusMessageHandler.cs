/*
 * Copies a backup file name from a status message onto the matching recent-documents entry, and
 * writes a trace line when no entry matches.
 */
using System.Linq;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Infrastructure.Tracing;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter.MessageHandling
{
    public class DocumentStatusMessageHandler : IDocumentMessageHandler<DocumentStatusMessage>
    {
        private readonly IRecentDocumentsDataSource recentDocumentDataSource;

        public DocumentStatusMessageHandler(IRecentDocumentsDataSource recentDocumentDataSource)
        {
            this.recentDocumentDataSource = recentDocumentDataSource;
        }

        public void Handle(DocumentStatusMessage message)
        {
            // Messages without a backup file name stop here, so this handler never clears or
            // blanks a name already stored on an entry.
            if (string.IsNullOrEmpty(message.Model.BackupFileName))
            {
                return;
            }

            // Searches OriginalCollection rather than Entries, matching on the model's Id and
            // Version, and changes only the first match.
            var item = this.recentDocumentDataSource.Entries.OriginalCollection.FirstOrDefault(
                e => e.EnvelopeId == message.Model.Id && e.VersionNumber == message.Model.Version);
            if (item != null)
            {
                item.BackupFileName = message.Model.BackupFileName;
            }
            else
            {
                TracingHelper.WriteIfEnabled($"DocumentStatusMessageHandler. ViewModel for Id:{message.Model.Id} Version:{message.Model.Version} not found");
            }
        }
    }
}

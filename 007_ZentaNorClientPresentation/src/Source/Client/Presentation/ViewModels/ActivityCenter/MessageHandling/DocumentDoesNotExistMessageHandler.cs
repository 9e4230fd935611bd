/*
 * Reacts to a report that a document version is missing. It first pushes an error
 * DocumentStatusMessage onto the shared event stream, then clears ExistsInEchoFolder on the
 * matching recent-documents entry, if there is one.
 */
using System.Linq;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter.MessageHandling
{
    public class DocumentDoesNotExistMessageHandler: IDocumentMessageHandler<DocumentDoesNotExistMessage>
    {
        private readonly IEventStream eventStream;
        private readonly IRecentDocumentsDataSource recentDocumentDataSource;

        public DocumentDoesNotExistMessageHandler(IEventStream eventStream, IRecentDocumentsDataSource recentDocumentDataSource)
        {
            this.eventStream = eventStream;
            this.recentDocumentDataSource = recentDocumentDataSource;
        }

        public void Handle(DocumentDoesNotExistMessage message)
        {
            this.PushStatusMessage(message);

            // Only the first entry whose EnvelopeId equals DocumentId and whose VersionNumber
            // equals DocumentVersion is changed. This searches Entries itself, not
            // Entries.OriginalCollection as some sibling handlers do, and with no match every
            // entry stays as it was.
            var item = this.recentDocumentDataSource.Entries.FirstOrDefault(e => e.EnvelopeId == message.DocumentId && e.VersionNumber == message.DocumentVersion);
            if (item != null)
            {
                item.ExistsInEchoFolder = false;
            }
        }

        private void PushStatusMessage(DocumentDoesNotExistMessage message)
        {
            // The model carries Error status and the DocumentDoesNotExist resource text. Its name
            // is the name, a dot, the extension, a space, the identifier, then " v." and the
            // version label, or the version number when the label is null. For example, "Report",
            // "docx", "A", a null label and version 3 give "Report.docx A v.3".
            var result = new DocumentStatusMessage
            {
                Model = new NotifyStatusModel
                {
                    Id = message.DocumentId,
                    Name = message.DocumentName + "." + message.DocumentExtension + " " + message.Identifier + " v."
                           + (message.DocumentVersionLabel ?? message.DocumentVersion.ToString()),
                    Extension = message.DocumentExtension,
                    Version = message.DocumentVersion,
                    VersionLabel = message.DocumentVersionLabel,
                    Status = NotificationStatus.Error,
                    Message = Resources.DocumentDoesNotExist
                }
            };

            this.eventStream.Push(result);
        }
    }
}

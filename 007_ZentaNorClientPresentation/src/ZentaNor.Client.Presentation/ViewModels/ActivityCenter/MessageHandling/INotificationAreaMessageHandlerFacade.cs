/*
 * A single entry point for notification-area messages, with one handler method per message kind.
 * The kinds include status, document info, open state, upload progress, waiting for connection,
 * and deletion of documents or versions. Two handlers take interfaces, so any message that
 * implements IVersionOpenStateMessage or IVersionNotificationMessage is routed to them.
 */
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter.MessageHandling
{
    public interface INotificationAreaMessageHandlerFacade
    {
        void HandleDeleteDocumentVersionMessage(DeleteDocumentVersionMessage message);
        void HandleDocumentDeletedFromEchoMessage(DocumentDeletedFromEchoMessage message);
        void HandleDocumentDoesNotExistMessage(DocumentDoesNotExistMessage message);
        void HandleDocumentInfoNotificationMessage(DocumentInfoNotificationMessage message);
        void HandleDocumentStatusMessage(DocumentStatusMessage message);
        void HandleOpenStateMessage(IVersionOpenStateMessage message);
        void HandleUploadProgressMessage(VersionUploadProgressNotificationMessage message);
        void HandleVersionNotificationMessage(IVersionNotificationMessage message);
        void HandleWaitingForConnectionMessage(VersionWaitingForConnectionStateMessage message);
        void HandleDocumentOrVersionDeletedOnServerMessage(DocumentOrVersionDeletedOnServerMessage message);
    }
}

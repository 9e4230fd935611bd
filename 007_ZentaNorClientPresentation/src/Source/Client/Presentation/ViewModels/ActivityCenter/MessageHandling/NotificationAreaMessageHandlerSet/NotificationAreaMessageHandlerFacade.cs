/*
 * Gathers the ten notification-area message handlers behind one object. Each public method takes
 * one message type and passes it unchanged to the single handler injected for that type, adding no
 * logic of its own. The facade holds no state besides these references. Any shared state, such as
 * the recent-documents data source held by the handlers in this document, lives in the handlers
 * themselves.
 */
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter.MessageHandling
{
    public class NotificationAreaMessageHandlerFacade : INotificationAreaMessageHandlerFacade
    {
        /// <summary>
        /// There is one field per message type, each set once in the constructor and never
        /// reassigned.
        /// </summary>
        private readonly IDocumentMessageHandler<VersionUploadProgressNotificationMessage> uploadProgressHandler;
        private readonly IDocumentMessageHandler<IVersionNotificationMessage> versionNotificationHandler;
        private readonly IDocumentMessageHandler<IVersionOpenStateMessage> versionOpenStateHandler;
        private readonly IDocumentMessageHandler<DeleteDocumentVersionMessage> deleteDocumentVersionHandler;
        private readonly IDocumentMessageHandler<DocumentDeletedFromEchoMessage> documentDeletedFromEchoHandler;
        private readonly IDocumentMessageHandler<DocumentDoesNotExistMessage> documentDoesNotExistHandler;
        private readonly IDocumentMessageHandler<DocumentInfoNotificationMessage> documentInfoNotificationHandler;
        private readonly IDocumentMessageHandler<DocumentStatusMessage> documentStatusHandler;
        private readonly IDocumentMessageHandler<VersionWaitingForConnectionStateMessage> waitingForConnectionProgressHandler;
        private readonly IDocumentMessageHandler<DocumentOrVersionDeletedOnServerMessage> documentOrVersionDeletedOnServerMessageHandler;

        /// <summary>
        /// Arguments are stored as given, with no null checks, so a missing handler shows up only
        /// as a NullReferenceException when its method is first called. The parameter order differs
        /// from the field order, which matters only to callers passing arguments by position.
        /// </summary>
        public NotificationAreaMessageHandlerFacade(
            IDocumentMessageHandler<DocumentStatusMessage> documentStatusHandler,
            IDocumentMessageHandler<DocumentInfoNotificationMessage> documentInfoNotificationHandler,
            IDocumentMessageHandler<DocumentDoesNotExistMessage> documentDoesNotExistHandler,
            IDocumentMessageHandler<DocumentDeletedFromEchoMessage> documentDeletedFromEchoHandler,
            IDocumentMessageHandler<DeleteDocumentVersionMessage> deleteDocumentVersionHandler,
            IDocumentMessageHandler<IVersionOpenStateMessage> versionOpenStateHandler,
            IDocumentMessageHandler<IVersionNotificationMessage> versionNotificationHandler,
            IDocumentMessageHandler<VersionUploadProgressNotificationMessage> uploadProgressHandler,
            IDocumentMessageHandler<VersionWaitingForConnectionStateMessage> waitingForConnectionProgressHandler,
            IDocumentMessageHandler<DocumentOrVersionDeletedOnServerMessage> documentOrVersionDeletedOnServerMessageHandler)
        {
            this.documentStatusHandler = documentStatusHandler;
            this.documentInfoNotificationHandler = documentInfoNotificationHandler;
            this.documentDoesNotExistHandler = documentDoesNotExistHandler;
            this.documentDeletedFromEchoHandler = documentDeletedFromEchoHandler;
            this.deleteDocumentVersionHandler = deleteDocumentVersionHandler;
            this.versionOpenStateHandler = versionOpenStateHandler;
            this.versionNotificationHandler = versionNotificationHandler;
            this.uploadProgressHandler = uploadProgressHandler;
            this.waitingForConnectionProgressHandler = waitingForConnectionProgressHandler;
            this.documentOrVersionDeletedOnServerMessageHandler = documentOrVersionDeletedOnServerMessageHandler;
        }

        /// <summary>
        /// Each Handle method is a one-line forward, so everything a message causes belongs to the
        /// injected handler, including the result when no entry matches. For example, a
        /// DeleteDocumentVersionMessage goes to whatever implementation was supplied, such as
        /// DeleteDocumentVersionMessageHandler.
        /// </summary>
        public void HandleDeleteDocumentVersionMessage(DeleteDocumentVersionMessage message)
        {
            this.deleteDocumentVersionHandler.Handle(message);
        }

        public void HandleDocumentDeletedFromEchoMessage(DocumentDeletedFromEchoMessage message)
        {
            this.documentDeletedFromEchoHandler.Handle(message);
        }

        public void HandleDocumentDoesNotExistMessage(DocumentDoesNotExistMessage message)
        {
            this.documentDoesNotExistHandler.Handle(message);
        }

        public void HandleDocumentInfoNotificationMessage(DocumentInfoNotificationMessage message)
        {
            this.documentInfoNotificationHandler.Handle(message);
        }

        public void HandleDocumentStatusMessage(DocumentStatusMessage message)
        {
            this.documentStatusHandler.Handle(message);
        }

        /// <summary>
        /// Typed to the IVersionOpenStateMessage interface, so any message implementing it is
        /// accepted and routed to the same open-state handler.
        /// </summary>
        public void HandleOpenStateMessage(IVersionOpenStateMessage message)
        {
            this.versionOpenStateHandler.Handle(message);
        }

        public void HandleUploadProgressMessage(VersionUploadProgressNotificationMessage message)
        {
            this.uploadProgressHandler.Handle(message);
        }

        public void HandleWaitingForConnectionMessage(VersionWaitingForConnectionStateMessage message)
        {
            this.waitingForConnectionProgressHandler.Handle(message);
        }

        /// <summary>
        /// Likewise accepts any IVersionNotificationMessage. VersionNotificationMessageBaseHandler
        /// in this document is one handler that takes this interface.
        /// </summary>
        public void HandleVersionNotificationMessage(IVersionNotificationMessage message)
        {
            this.versionNotificationHandler.Handle(message);
        }

        /// <summary>
        /// DocumentOrVersionDeletedOnServerMessageHandler, one implementation for this type, may
        /// show an error and deletes through adapters instead of editing the recent-documents list.
        /// </summary>
        public void HandleDocumentOrVersionDeletedOnServerMessage(DocumentOrVersionDeletedOnServerMessage message)
        {
            this.documentOrVersionDeletedOnServerMessageHandler.Handle(message);
        }
    }
}

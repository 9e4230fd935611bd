/*
 * Extension method that checks whether a document-info operation failed because the document, or
 * one of its versions, was deleted on the server. In that case it pushes a deletion message on the
 * event stream and returns true; otherwise it returns false and pushes nothing.
 */
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.Presentation.Helpers
{
    public static class DocumentOrVersionIsDeletedCheckingHelper
    {
        public static bool CheckDocumentOrVersionIsDeleted(this OperationResult<DocumentInfo> documentInfoOperation, string documentId, int? versionNumber, IEventStream eventStream)
        {
            if (documentInfoOperation.Status == OperationStatus.DocumentIsDeleted
                || documentInfoOperation.Status == OperationStatus.DocumentVersionIsDeleted)
            {
                // The version number is passed only when a version was deleted; a deleted document
                // passes null instead.
                eventStream.Push(new DocumentOrVersionDeletedOnServerMessage(documentId,
                    documentInfoOperation.Status == OperationStatus.DocumentVersionIsDeleted ? versionNumber : null,
                    true));

                return true;
            }

            return false;
        }
    }
}

using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Represents a dialog for opening documents and attachments, allowing for both modal blocking and non-blocking calls.
    /// Supports multi-selection and provides feedback via CheckOpenResult method.
    /// </summary>
    /// <remarks>
    /// OpenResultEvent is raised when the dialog closes after selecting documents and attachments.
    /// SelectResultEvent is raised when the dialog closes in the select mode.
    /// </remarks>
    public interface IDocumentOpenDialogWithAttachmentsImpl : IDocumentOpenDialogWithAttachments
    {
        /// <summary>
        /// Raised when the user has completed the open functionality
        /// </summary>
        /// <remarks>
        /// See DocumentOpenDialog.Scenarios for framework and typical navigation options for multi-select and framework.
        /// </remarks>
        event ProcessDocumentOrAttachmentEventHandler OpenResultEvent;
        /// <summary>
        /// Raised when the user has completed the select functionality
        /// </summary>
        event SelectDocumentOrAttachmentResultEventHandler SelectResultEvent;
        /// <summary>
        /// Raised when the user has completed the OpenReadOnlyPdf functionality
        /// </summary>
        /// <remarks>
        /// See DocumentOpenDialog.Scenarios for framework and typical navigation options for multi-select and framework.
        /// </remarks>
        event ProcessDocumentOrAttachmentEventHandler OpenReadOnlyPdfResultEvent;
    }
}

using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Represents a dialog for opening documents and attachments, allowing for both modal blocking and non-blocking calls.
    /// Supports multi-selection
    /// </summary>
    /// <remarks>
    /// OpenReadOnlyPdfResultEvent is raised when the dialog closes after selecting documents and attachments.
    /// </remarks>
    public interface IDocumentOpenDialogImpl2 : IDocumentOpenDialog2
    {
        /// <summary>
        /// Raised when the user has completed the OpenReadOnlyPdf functionality
        /// </summary>
        /// <remarks>
        /// See DocumentOpenDialog.Scenarios for framework and typical navigation options for multi-select and framework.
        /// </remarks>
        event ProcessDocumentEventHandler OpenReadOnlyPdfResultEvent;
    }
}

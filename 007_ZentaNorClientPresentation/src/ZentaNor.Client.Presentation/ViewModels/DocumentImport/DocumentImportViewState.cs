/*
 * Screens of the document import view. They run from no files selected through destination choice
 * and upload to the failed-items and queued-sessions reports.
 */
using System.Diagnostics.CodeAnalysis;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1602:EnumeratorsMustBeDocumented", Justification = "Reviewed.")]
    public enum DocumentImportViewState
    {
        NoFilesSelected,
        FilesSelected,
        SelectDestination,
        ReadyToUpload,
        Uploading,
        UploadFinished,
        FailedItemsReport,
        QueuedSessionsReport,
    }
}

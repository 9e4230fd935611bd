/*
 * Per-item states in a document import. They cover showing info, waiting, uploading with or
 * without errors, validation failures of the item or its children, cancellation and multipart
 * finalizing.
 */
using System.Diagnostics.CodeAnalysis;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1602:EnumeratorsMustBeDocumented", Justification = "Reviewed.")]
    public enum DocumentImportItemState
    {
        ShowingInfo,
        PendingUpload,
        Uploading,
        UploadingWithError,
        Uploaded,
        UploadedWithErrors,
        ValidationError,
        ChildItemsValidationError,
        Canceled,
        MultipartUploadFinalizing
    }
}

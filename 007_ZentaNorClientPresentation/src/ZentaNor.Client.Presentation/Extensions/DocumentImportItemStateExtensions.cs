/*
 * Groups import item states into two checks. ValidationError counts as both invalid and completed,
 * while ChildItemsValidationError is invalid but not completed, so an item in that state is still
 * treated as unfinished.
 */
using ZentaNor.Client.Presentation.ViewModels.DocumentImport;

namespace ZentaNor.Client.Presentation.Extensions
{
    public static class DocumentImportItemStateExtensions
    {
        public static bool IsInvalidState(this DocumentImportItemState state)
        {
            return state == DocumentImportItemState.ChildItemsValidationError ||
                   state == DocumentImportItemState.ValidationError;
        }
        
        public static bool IsCompleted(this DocumentImportItemState state)
        {
            return state == DocumentImportItemState.UploadedWithErrors ||
                   state == DocumentImportItemState.Uploaded ||
                   state == DocumentImportItemState.Canceled ||
                   state == DocumentImportItemState.ValidationError;
        }
    }
}

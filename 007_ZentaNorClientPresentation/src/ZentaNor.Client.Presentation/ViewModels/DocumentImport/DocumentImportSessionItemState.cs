/*
 * Stages of one import session item, from pending upload to completed.
 */
namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    public enum DocumentImportSessionItemState
    {
        PendingUpload,
        UploadInitialization,
        Uploading,
        UploadFinalizing,
        Completed,
    }
}

/*
 * Fifteen distinct import progress statuses, numbered 0 to 14. The order matters to anything
 * stored as numbers, so new values should only be appended.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum DocumentImportProgressStatus
    {
        Uploading,
        SuccessfullyFinished,
        Failed,
        Cancelled,
        MultipartUploadFinalizing,
        Canceling,
        UploadCanceled,
        UploadCompleted,
        UploadFailed,
        UploadProgress,
        UploadStarted,
        Finalizing,
        Uploaded,
        UploadedWithErrors,
        UploadingEventArgsGenerated
    }
}

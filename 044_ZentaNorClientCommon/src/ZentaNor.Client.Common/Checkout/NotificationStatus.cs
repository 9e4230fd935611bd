/*
 * Download, upload and check-in statuses with no explicit values, so CheckinSuccessful is 0 and
 * the default.
 */
namespace ZentaNor.Client.Common.Models
{
    public enum NotificationStatus
    {
        CheckinSuccessful,
        Error,
        Downloading,
        DocumentStatusWarning,
        Uploading,
        Uploaded,
        DropUploadingState,
        CheckinFailedWithConnectionIssue,
    }
}

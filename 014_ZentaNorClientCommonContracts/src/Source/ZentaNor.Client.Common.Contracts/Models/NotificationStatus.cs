namespace ZentaNor.Client.Common.Contracts.Models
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
        CheckedOut,
        Failed,
        Started,
        StartedEmail,
        StartedImportSession,
        UploadedSilently,
        Complete,
        Normal
    }
}

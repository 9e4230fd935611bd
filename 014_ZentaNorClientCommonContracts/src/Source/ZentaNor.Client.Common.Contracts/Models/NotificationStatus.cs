/*
 * Enumerates notification states; Complete is an alias for Uploaded (5) and Normal for Started
 * (17), so each pair compares equal and ToString may print either name.
 */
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
        InProgress,
        Info,
        Loading,
        MovedToBackup,
        Rejected,
        Success,
        Warning,
        CheckedOut,
        Failed,
        Started,
        StartedEmail,
        StartedImportSession,
        UploadedSilently,
        Complete = Uploaded,
        Normal = Started
    }
}

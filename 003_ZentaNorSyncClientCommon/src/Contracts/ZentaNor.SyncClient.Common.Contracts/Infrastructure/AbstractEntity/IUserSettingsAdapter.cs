/*
 * Declares three per-user boolean settings, each as a getter and setter pair keyed by user
 * identifier: including emails in the activity center, the workspace sync warning, and the low
 * disk space notification.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IUserSettingsAdapter
    {
        bool ShouldIncludeEmailsInTheActivityCenter(string userId);
        void SetIncludeEmailsInTheActivityCenter(string userId, bool shouldIncludeEmailsInRecentlySyncedDocumentList);

        bool ShouldShowWorkspaceSyncWarning(string userId);
        void SetShowWorkspaceSyncWarning(string userId, bool shouldShowWorkspaceSyncWarning);

        bool ShouldShowLowDiskSpaceNotification(string userId);
        void SetShowLowDiskSpaceNotification(string userId, bool shouldShowLowDiskSpaceNotification);
    }
}

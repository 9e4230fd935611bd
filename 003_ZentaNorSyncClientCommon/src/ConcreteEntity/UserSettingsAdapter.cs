/*
 * Reads and writes the per-user notification and display preferences kept on the user's SyncInfo
 * record. Each public method opens its own storage from the provider and disposes it before
 * returning. Getters return true when the user has no SyncInfo row. Setters do nothing in that
 * case, so a missing row is never created here. Setters save only when the stored value actually
 * changes.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    using System.Linq;
    using AbstractEntity;
    using DAL;
    using DAL.Models;

    public class UserSettingsAdapter : IUserSettingsAdapter
    {
        private readonly INdSyncStorageProvider ndSyncStorageProvider;

        public UserSettingsAdapter(INdSyncStorageProvider ndSyncStorageProvider)
        {
            this.ndSyncStorageProvider              = ndSyncStorageProvider;
        }


        /// <summary>
        /// Inclusion of emails in the Activity Center (previously list of recently synced documents).
        /// </summary>
        public bool ShouldIncludeEmailsInTheActivityCenter(string userId)
        {
            using (var ndSyncStorage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                var userSyncInfo = GetUserSyncInfo(userId, ndSyncStorage);
                // A user without a SyncInfo row defaults to including emails.
                return userSyncInfo?.IncludeEmailsInTheActivityCenter ?? true;
            }
        }


        private SyncInfo GetUserSyncInfo(string userId, INdSyncStorage ndSyncStorage)
        {
            // Returns the first row matching the user id, or null when there is none.
            return ndSyncStorage.SyncInfos.FirstOrDefault(userSyncInfo => userSyncInfo.UserId == userId);
        }


        /// <summary>
        /// Inclusion of emails in the Activity Center (previously list of recently synced documents).
        /// </summary>
        public void SetIncludeEmailsInTheActivityCenter(string userId, bool shouldIncludeEmailsInRecentlySyncedDocumentList)
        {
            using (var ndSyncStorage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                var userSyncInfo = GetUserSyncInfo(userId, ndSyncStorage);
                // Skips the write when the row is missing or already holds the requested value,
                // avoiding a needless SaveChanges.
                if (userSyncInfo == null || userSyncInfo.IncludeEmailsInTheActivityCenter == shouldIncludeEmailsInRecentlySyncedDocumentList)
                {
                    return;
                }

                userSyncInfo.IncludeEmailsInTheActivityCenter = shouldIncludeEmailsInRecentlySyncedDocumentList;
                // The record was loaded through this same storage instance, so SaveChanges here
                // persists the change before the storage is disposed.
                ndSyncStorage.SaveChanges();
            }
        }

        public bool ShouldShowWorkspaceSyncWarning(string userId)
        {
            using (var ndSyncStorage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                var userSyncInfo = GetUserSyncInfo(userId, ndSyncStorage);
                // A missing row means the warning is shown.
                return userSyncInfo?.ShowWorkspaceSynchronizationWarningNotification ?? true;
            }
        }

        public void SetShowWorkspaceSyncWarning(string userId, bool shouldShowWorkspaceSyncWarning)
        {
            using (var ndSyncStorage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                var userSyncInfo = GetUserSyncInfo(userId, ndSyncStorage);
                // Same rule as the other setters: no row or no change means no save.
                if (userSyncInfo == null || userSyncInfo.ShowWorkspaceSynchronizationWarningNotification == shouldShowWorkspaceSyncWarning)
                {
                    return;
                }

                userSyncInfo.ShowWorkspaceSynchronizationWarningNotification = shouldShowWorkspaceSyncWarning;
                ndSyncStorage.SaveChanges();
            }
        }

        public bool ShouldShowLowDiskSpaceNotification(string userId)
        {
            using (var ndSyncStorage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                var userSyncInfo = GetUserSyncInfo(userId, ndSyncStorage);
                // A missing row means the low disk space notification is shown.
                return userSyncInfo?.ShowLowDiskSpaceNotification ?? true;
            }
        }

        public void SetShowLowDiskSpaceNotification(string userId, bool shouldShowLowDiskSpaceNotification)
        {
            using (var ndSyncStorage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                var userSyncInfo = GetUserSyncInfo(userId, ndSyncStorage);
                // Nothing is saved for a missing row or an unchanged value.
                if (userSyncInfo == null || userSyncInfo.ShowLowDiskSpaceNotification == shouldShowLowDiskSpaceNotification)
                {
                    return;
                }

                userSyncInfo.ShowLowDiskSpaceNotification = shouldShowLowDiskSpaceNotification;
                ndSyncStorage.SaveChanges();
            }
        }
    }
}

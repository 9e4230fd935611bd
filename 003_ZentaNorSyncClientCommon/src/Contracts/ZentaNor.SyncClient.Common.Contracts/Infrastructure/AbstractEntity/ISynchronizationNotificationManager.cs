/*
 * Declares user notifications for sync outcomes: a summary from a PullSyncResult, long path items,
 * a failed container sync state change, missing internet, low or exhausted disk space, and failed
 * tracking of local changes. Only the first three take data; the rest are parameterless.
 */
using System.Collections.Generic;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ISynchronizationNotificationManager
    {
        void ShowSyncSummaryNotification(PullSyncResult pullSyncResult);
        void ShowLongPathItemsNotification(List<LongPathItem> longPathItems);
        void ShowContainerSyncStateChangeFailedNotification(UpdateSyncListPullActionBase updateSyncListPullAction);
        void ShowNoInternetConnectionNotification();
        void ShowLowDiskSpaceWarning();
        void ShowNoFreeSpaceLeftNotification();
        void ShowTrackingLocalChangesFailedNotification();
    }
}

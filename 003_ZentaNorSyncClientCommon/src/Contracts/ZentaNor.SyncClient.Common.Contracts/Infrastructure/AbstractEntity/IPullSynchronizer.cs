/*
 * Declares a pull synchronizer whose run methods each return an observable of PullSyncResult,
 * covering full, sync list, partial, long path, single document and restore runs. Progress is
 * exposed both as a bool snapshot and as an observable of bool. Pause, Resume and Stop control the
 * running work, and two queue checks report whether a pull or full pull is pending.
 */
using System;
using System.Collections.Generic;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IPullSynchronizer
    {
        bool IsPullSyncInProgress { get; }
        IObservable<bool> PullSyncInProgressObservable { get; }
        IObservable<PullSyncResult> RunFullPullSynchronization();
        IObservable<PullSyncResult> RunApplySyncListChangesPullSynchronization();
        IObservable<PullSyncResult> RunPartialPullSynchronization(SyncItem containerSyncItem);
        IObservable<PullSyncResult> RunLongPathItemSynchronization(List<LongPathItem> longPathItems);
        IObservable<PullSyncResult> SynchronizeDocument(SyncItem documentSyncItem);
        IObservable<PullSyncResult> RunRestorePullSynchronization();
        void Pause();
        void Resume();
        void Stop();
        bool CheckIfPullSyncIsInQueue();
        bool CheckIfFullPullSyncIsInQueue();
        PullActionResult ExecuteChangeCommand(ChangeCommand ndCommand);
    }
}

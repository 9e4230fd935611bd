/*
 * Declares the top-level sync coordinator's state and commands. Each state (internet absence,
 * pause, pull and push progress, local change tracking and login) is a bool snapshot with a
 * matching observable, while IsCircuitBreakerTriggered has no observable. The commands start full
 * pulls, apply sync list and long path changes, pause, stop and resume, track local changes under
 * a cancellation token, react to login and logout, and check disk space per user.
 */
using System;
using System.Threading;
using ZentaNor.SyncClient.Common.Infrastructure.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing
{
	public interface ISynchronizationManager
    {
        bool IsInternetConnectionAbsent { get; }
        IObservable<bool> InternetConnectionAbsentObservable { get; }
        bool IsSyncPaused { get; }
        IObservable<bool> SyncPausedObservable { get; }
        bool IsPullSyncInProgress { get; }
        IObservable<bool> PullSyncInProgressObservable { get; }
        bool IsPushSyncInProgress { get; }
        IObservable<bool> PushSyncInProgressObservable { get; }
        bool IsCircuitBreakerTriggered { get; }
        bool IsTrackingLocalChanges { get; }
        IObservable<bool> TrackingLocalChangesObservable { get; }
        bool IsUserLoggedIn { get; }
        IObservable<bool> UserLoggedInObservable { get; }
        void RunFullPullSynchronization();
        void ApplySyncListChanges();
        void ApplyRenamedLongPathItems(System.Collections.Generic.List<LongPathItem> longPathItems);
        void Pause();
        void Stop();
        void Resume();
        void TrackLocalChanges(CancellationToken token);
        void OnUserLogin();
        void OnUserLogout();
        void EnsureEnoughAmountOfDiskSpaceLeft(string userId);
    }
}

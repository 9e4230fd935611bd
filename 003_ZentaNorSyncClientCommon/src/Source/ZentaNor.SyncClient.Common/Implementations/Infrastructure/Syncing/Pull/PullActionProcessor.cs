/*
 * Runs a pull action under a lock and then applies its follow-up effects. Container commands lock
 * on a per-item object from the client locker, so work on one container is serialized. The result
 * is always reported to the change command manager. Only on success are the parent folder overlay
 * icon, local change tracking and the disk space check triggered, all while the lock is still
 * held.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncClientSynchronizer;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using System;
using System.Linq;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull
{
    public class PullActionProcessor : IPullActionProcessor
    {
        private readonly IChangeCommandsManager changeCommandsManager;
        private readonly ISynchronizationManager synchronizationManager;
        private readonly IOverlayIconManager overlayIconManager;
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly IPathHelper pathHelper;
        private readonly INDSyncClientLocker syncClientLocker;

        public PullActionProcessor(IChangeCommandsManager changeCommandsManager,
            ISynchronizationManager synchronizationManager, IOverlayIconManager overlayIconManager,
            INdSyncStorageProvider ndSyncStorageProvider, IPathHelper pathHelper, INDSyncClientLocker syncClientLocker)
        {
            this.changeCommandsManager = changeCommandsManager;
            this.synchronizationManager = synchronizationManager;
            this.overlayIconManager = overlayIconManager;
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.pathHelper = pathHelper;
            this.syncClientLocker = syncClientLocker;
        }

        public PullActionResult ProcessPullAction(PullActionBase pullAction, CancellationToken token)
        {
            // Execution and post-processing share one lock scope, so another action on the same
            // container cannot run between them.
            lock (GetPullActionLockObject(pullAction.ChangeCommand))
            {
                var actionResult = pullAction.Execute();
                ProcessExecutedPullAction(pullAction, actionResult, token);
                return actionResult;
            }
        }

        private void ProcessExecutedPullAction(PullActionBase pullAction, PullActionResult pullActionResult, CancellationToken token)
        {
            // A long-path failure counts as a failure just like a general execution failure.
            var wereChangesSuccessfullyPulled = !pullActionResult.IsFailedToExecuteDueToLongPath && !pullActionResult.IsFailedToExecute;
            // The command manager is told about every executed command, failed or not, before the
            // early return below.
            changeCommandsManager.ProcessExecutedChangeCommand(pullAction.ChangeCommand, wereChangesSuccessfullyPulled);

            if (!wereChangesSuccessfullyPulled)
                return;

            // Uses the parent envelope id and user id carried on the action result, not on the
            // action.
            if (CheckIfParentFolderOverlayIconShouldBeUpdated(pullAction))
                UpdateParentFolderOverlayIcon(pullActionResult.ParentContainerEnvelopeId, pullActionResult.UserId);

            // A successful relink triggers tracking of local changes, passing the caller's token
            // along.
            if (pullAction.Type == PullActionType.Relink)
                synchronizationManager.TrackLocalChanges(token);

            // Only actions that download content prompt the disk space check, made for the
            // command's user.
            if (ShouldCheckForDiskSpaceLeft(pullAction))
                synchronizationManager.EnsureEnoughAmountOfDiskSpaceLeft(pullAction.ChangeCommand.UserId);
        }

        private bool CheckIfParentFolderOverlayIconShouldBeUpdated(PullActionBase pullAction)
        {
            // Only non-container Create and Delete actions affect the parent folder icon;
            // container actions and all other types return false.
            if (pullAction.IsTargetItemContainer)
                return false;

            return pullAction.Type == PullActionType.Create || pullAction.Type == PullActionType.Delete;
        }

        private bool ShouldCheckForDiskSpaceLeft(PullActionBase pullAction)
        {
            return pullAction.CheckIfDownloadContentPullAction();
        }

        private void UpdateParentFolderOverlayIcon(string parentContainerEnvelopeId, string userId)
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                // Finds the parent container by envelope id among synchronized items for the user.
                // If none is stored, the icon is left unchanged.
                var parentContainer =
                    ndSyncStorage.SyncItems.GetSynchronizedItemsByEnvelopeId(parentContainerEnvelopeId, userId)
                        .FirstOrDefault();

                if (parentContainer == null)
                    return;

                overlayIconManager.UpdateOverlayIcon(pathHelper.GetFileSystemFullPath(parentContainer.RelativePath));
            }
        }
        /// <summary>
        /// For non-containers this returns a new Guid, boxed fresh on each call and never shared,
        /// so the lock in ProcessPullAction does not block any other caller.
        /// </summary>
        public object GetPullActionLockObject(DAL.Models.ChangeCommand ndCommand)
        {
            if (ndCommand.IsContainer)
                return syncClientLocker.GetLockObject(ndCommand.ItemId);

            return Guid.NewGuid();
        }
    }
}

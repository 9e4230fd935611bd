/*
 * Runs one push action against a newly opened sync storage, saves that storage, and then hands the
 * result on. The item's overlay icon is refreshed when the result asks for it, and the push
 * actions manager receives the action together with its result. The caller gets the action and its
 * result back paired in a PushActionInfoWithResult.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push
{
    public class PushActionProcessor : IPushActionProcessor
    {
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly IOverlayIconManager overlayIconManager;
        private readonly IPathHelper pathHelper;
        private readonly IPushActionsManager pushActionsManager;

        public PushActionProcessor(INdSyncStorageProvider ndSyncStorageProvider, IOverlayIconManager overlayIconManager,
            IPathHelper pathHelper, IPushActionsManager pushActionsManager)
        {
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.overlayIconManager = overlayIconManager;
            this.pathHelper = pathHelper;
            this.pushActionsManager = pushActionsManager;
        }

        /// <summary>
        /// If Execute throws, the exception propagates only after the storage has been saved and
        /// disposed, so neither the overlay refresh nor the manager sees that action.
        /// </summary>
        public PushActionInfoWithResult ProcessPushAction(PushActionBase pushAction,
            CancellationToken token = default)
        {
            var pushActionResult = ExecutePushAction(pushAction, token);

            ProcessPushActionResult(pushAction, pushActionResult);

            return new PushActionInfoWithResult(pushAction, pushActionResult);
        }

        private PushActionResult ExecutePushAction(PushActionBase pushAction, CancellationToken token)
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                try
                {
                    return pushAction.Execute(ndSyncStorage, token);
                }
                finally
                {
                    // This sits in finally so whatever the action changed in storage is saved even
                    // when Execute throws; an exception from SaveChanges here replaces one thrown
                    // by Execute.
                    ndSyncStorage.SaveChanges();
                }
            }
        }

        private void ProcessPushActionResult(PushActionBase pushAction, PushActionResult pushActionResult)
        {
            // The flag gates only the icon refresh; the manager is notified for every result that
            // reaches this method.
            if (pushActionResult.ShouldItemOverlayIconBeUpdated)
            {
                overlayIconManager.UpdateOverlayIcon(
                    pathHelper.GetFileSystemFullPath(pushAction.ItemRelativePath));
            }

            pushActionsManager.ProcessPushActionResult(pushAction, pushActionResult);
        }
    }
}

/*
 * Reverses a local move by restoring the item at its old path. Initialize turns the new and old
 * relative paths into full paths once, and Execute then looks up the storage record under the old
 * path. A container is restored directly, while a document is restored only if its old parent
 * directory exists. When the record or that directory is missing, a partial pull of the parent
 * item runs and failure is reported. Otherwise the user gets a balloon naming the item, and local
 * success is returned.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Properties;



namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.MoveItem
{
    public class UndoMoveWithTooLongPathPushActionStrategy : IPushActionStrategy
    {
        private readonly INotificationProvider notificationProvider;

        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;

        private readonly IActionLogger actionLogger;

        private readonly IPathHelper pathHelper;

        private readonly IPullSynchronizer pullSynchronizer;

        private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;

        private readonly ISyncItemRestorer syncItemRestorer;

        private INdSyncStorage ndSyncStorage;

        private string fileRelativePath;

        private string fileOldRelativePath;

        private string fileFullPath;

        private string fileOldFullPath;

        private string userId;

        private SyncItem parentSyncItem;



        public UndoMoveWithTooLongPathPushActionStrategy(
            IActionLogger actionLogger,
            IPathHelper pathHelper,
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            INotificationProvider notificationProvider,
            IPullSynchronizer pullSynchronizer,
            ISynchronizationFactory<List<SyncItem>> synchronizationFactory,
            ISyncItemRestorer syncItemRestorer)
        {
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.actionLogger = actionLogger;
            this.pathHelper = pathHelper;
            this.notificationProvider = notificationProvider;
            this.pullSynchronizer = pullSynchronizer;
            this.synchronizationFactory = synchronizationFactory;
            this.syncItemRestorer = syncItemRestorer;
        }



        /// <summary>
        /// Full paths are computed here rather than in Execute, so pathHelper resolves both
        /// relative paths when Initialize is called.
        /// </summary>
        public UndoMoveWithTooLongPathPushActionStrategy Initialize(
            string fileRelativePath,
            string fileOldRelativePath,
            SyncItem parentSyncItem,
            string userId,
            INdSyncStorage ndSyncStorage)
        {
            this.fileRelativePath = fileRelativePath;
            this.fileOldRelativePath = fileOldRelativePath;
            fileFullPath = pathHelper.GetFileSystemFullPath(fileRelativePath);
            fileOldFullPath = pathHelper.GetFileSystemFullPath(fileOldRelativePath);
            this.ndSyncStorage = ndSyncStorage;
            this.userId = userId;
            this.parentSyncItem = parentSyncItem;
            return this;
        }



        public PushActionResult Execute(CancellationToken token = default)
        {
            actionLogger.Log(ActionTextHelper.UndoMoveActionFormat, fileOldRelativePath, fileRelativePath);
            // Looked up by the old relative path and user id; the first tracked match is used and
            // any others are ignored.
            var syncItem = ndSyncStorage.SyncItems.GetTrackedItemsByPath(fileOldRelativePath, userId).FirstOrDefault();

            // With no record at the old path there is nothing to restore, so a partial pull
            // synchronization of the parent item runs instead and the action reports failure.
            if (syncItem == null)
            {
                actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, parentSyncItem, "Synchronize parent folder after fail move");
                pullSynchronizer.RunPartialPullSynchronization(parentSyncItem);
                return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: false, wasExecutedOnWeb: false);
            }

            // Containers skip the directory check below and go straight to RestoreContainer.
            if (syncItem.IsContainer)
            {
                syncItemRestorer.RestoreContainer(syncItem, ndSyncStorage);
            }
            else
            {
                // For a document, such as an old full path ending in A\B\doc.txt, the A\B folder
                // must exist before the document is restored.
                var targetDirectoryName = Path.GetDirectoryName(fileOldFullPath);
                var isTargetDirectoryExists = pathHelper.DirectoryExists(targetDirectoryName);

                // A missing folder takes the same fallback as a missing record: a partial pull of
                // the parent, then failure.
                if (!isTargetDirectoryExists)
                {
                    actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, parentSyncItem, "Synchronize parent folder after fail move");
                    pullSynchronizer.RunPartialPullSynchronization(parentSyncItem);
                    return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: false, wasExecutedOnWeb: false);
                }

                syncItemRestorer.RestoreDocument(syncItem, ndSyncStorage, doesDocumentFileExist: false);
            }

            // The balloon's item is the file name of the new full path, and its message is
            // formatted with the file name of the new relative path.
            var errorCaption = Path.GetFileName(fileFullPath);
            notificationProvider.ShowErrorBalloonMessageForItem(errorCaption, string.Format(Resources.UndoMoveItemMessageFormat, Path.GetFileName(fileRelativePath)));
            // Reached only by the two restoring branches; nothing was executed on the web.
            return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: true, wasExecutedOnWeb: false);
        }
    }
}

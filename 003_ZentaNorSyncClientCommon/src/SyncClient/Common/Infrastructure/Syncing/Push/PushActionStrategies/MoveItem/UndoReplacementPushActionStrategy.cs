/*
 * Undoes a replacement move by copying the file from its current location back to its old
 * location, creating the old parent folder tree when needed. If a record exists for the current
 * path, its SyncMod is lowered and its modified time is refreshed from disk. The change is then
 * saved and that document is passed to the pull synchronizer. A balloon reports the undo, and the
 * result is local success unless the old path has no parent directory. Initialize must run first
 * to fix both paths and the storage.
 */
using System.IO;
using System.Linq;
using System.Threading;

using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Properties;



namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.MoveItem
{
    public class UndoReplacementPushActionStrategy : IPushActionStrategy
    {
        private readonly INotificationProvider notificationProvider;

        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;

        private readonly IActionLogger actionLogger;

        private readonly IPathHelper pathHelper;

        private readonly IPullSynchronizer pullSynchronizer;

        private readonly IFileInfoHelper fileInfoHelper;

        private INdSyncStorage ndSyncStorage;

        private string fileRelativePath;

        private string fileOldRelativePath;

        private string fileFullPath;

        private string fileOldFullPath;

        private string userId;



        public UndoReplacementPushActionStrategy(
            IActionLogger actionLogger,
            IPathHelper pathHelper,
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            INotificationProvider notificationProvider,
            IPullSynchronizer pullSynchronizer,
            IFileInfoHelper fileInfoHelper)
        {
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.actionLogger = actionLogger;
            this.pathHelper = pathHelper;
            this.notificationProvider = notificationProvider;
            this.pullSynchronizer = pullSynchronizer;
            this.fileInfoHelper = fileInfoHelper;
        }



        /// <summary>
        /// Both full paths are resolved once here; Execute uses them as stored.
        /// </summary>
        public UndoReplacementPushActionStrategy Initialize(string fileRelativePath, string fileOldRelativePath, string userId, INdSyncStorage ndSyncStorage)
        {
            this.fileRelativePath = fileRelativePath;
            this.fileOldRelativePath = fileOldRelativePath;
            fileFullPath = pathHelper.GetFileSystemFullPath(fileRelativePath);
            fileOldFullPath = pathHelper.GetFileSystemFullPath(fileOldRelativePath);
            this.ndSyncStorage = ndSyncStorage;
            this.userId = userId;
            return this;
        }



        public PushActionResult Execute(CancellationToken token = default)
        {
            actionLogger.Log(ActionTextHelper.UndoMoveActionFormat, fileOldRelativePath, fileRelativePath);
            //restore old destination
            var targetDirectoryName = Path.GetDirectoryName(fileOldFullPath);

            var isTargetDirectoryExists = pathHelper.DirectoryExists(targetDirectoryName);
            if (!isTargetDirectoryExists)
            {
                // Path.GetDirectoryName returns null for a root path, so there is no folder to
                // create and the undo stops with failure before copying.
                if (targetDirectoryName == null)
                {
                    return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: false, wasExecutedOnWeb: false);
                }

                // Creates every missing folder down to the target, so the copy below has a
                // destination directory.
                ndSyncFileSystemOperationHelper.CreateDirectoryTree(new DirectoryInfo(targetDirectoryName));
            }
            // The copy runs whether or not the folder already existed, with the current full path
            // as the first argument and the old full path as the second.
            ndSyncFileSystemOperationHelper.CopyFile(fileFullPath, fileOldFullPath, true);
            //synchronize document
            var syncItem = ndSyncStorage.SyncItems.GetTrackedItemsByPath(fileRelativePath, userId).FirstOrDefault();

            // With no record at the current path, storage is left unchanged, but the balloon is
            // still shown and success is returned.
            if (syncItem != null)
            {
                // Lowers SyncMod by 10: 25 becomes 15, and 4 becomes -6.
                syncItem.SyncMod = syncItem.SyncMod - 10;
                // The timestamp comes from the file at the current path, the copy's source.
                syncItem.LastModifiedDateUtc = fileInfoHelper.GetLastWriteTimeUtc(fileFullPath);
                // Saved before SynchronizeDocument, so the lowered SyncMod and the new time are
                // stored even if the pull call then throws.
                ndSyncStorage.SaveChanges();
                actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, syncItem, "Synchronize document after fail move");
                pullSynchronizer.SynchronizeDocument(syncItem);
            }
            var errorCaption = Path.GetFileName(fileFullPath);
            notificationProvider.ShowErrorBalloonMessageForItem(errorCaption, string.Format(Resources.UndoReplacementItemMessageFormat, Path.GetFileName(fileRelativePath)));
            return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: true, wasExecutedOnWeb: false);
        }
    }
}

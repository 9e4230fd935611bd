/*
 * Handles a document whose deletion is restricted. It logs the failure, shows a
 * deletion-prohibited balloon with the document's name, and then puts the document back through
 * the restorer. The restore needs the document's parent directory on disk; without it the action
 * reports failure and nothing is restored. Initialize supplies the item and storage that Execute
 * uses.
 */
using System.IO;
using System.Threading;

using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Properties;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.DeleteItem
{
   public class DeleteDocumentRestrictedPushActionStrategy : IPushActionStrategy
    {
        private readonly ISyncItemRestorer syncItemRestorer;

        private readonly INotificationProvider notificationProvider;

        private readonly IActionLogger actionLogger;

        private readonly IPathHelper pathHelper;

        private SyncItem ndSyncItem;
        private INdSyncStorage ndSyncStorage;

        public DeleteDocumentRestrictedPushActionStrategy(ISyncItemRestorer syncItemRestorer, INotificationProvider notificationProvider, IActionLogger actionLogger,IPathHelper pathHelper)
        {
            this.syncItemRestorer = syncItemRestorer;
            this.notificationProvider = notificationProvider;
            this.actionLogger = actionLogger;
            this.pathHelper = pathHelper;
        }



        public DeleteDocumentRestrictedPushActionStrategy Initialize(SyncItem ndSyncItem, INdSyncStorage ndSyncStorage)
        {
            this.ndSyncItem = ndSyncItem;
            this.ndSyncStorage = ndSyncStorage;
            return this;
        }

        public PushActionResult Execute(CancellationToken token = default)
        {
            // Logging and the balloon happen before the directory check, so the user is notified
            // even when the restore is then abandoned.
            actionLogger.Log(ActionTextHelper.DeleteDocumentRestrictedFailedFormat, ndSyncItem.LocalPath);
            var errorCaption = string.Format(Resources.DeleteRestrictedMessageFormat, ndSyncItem.LocalName);
            notificationProvider.ShowErrorBalloonMessageForItem(Resources.DeletionProhibited, errorCaption);
            var filePath = pathHelper.GetFileSystemFullPath(ndSyncItem.LocalPath);
            if (!pathHelper.DirectoryExists(Path.GetDirectoryName(filePath)))
            {
                return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: false, wasExecutedOnWeb: false);
            }
            // Passes doesDocumentFileExist as false, the same flag
            // RestoreDocumentPushActionStrategy uses.
            syncItemRestorer.RestoreDocument(ndSyncItem, ndSyncStorage, doesDocumentFileExist: false);
            // Reported as a local success; wasExecutedOnWeb false keeps it out of PushSyncResult's
            // deletion flag.
            return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: true, wasExecutedOnWeb: false);
        }
    }
}

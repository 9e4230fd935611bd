/*
 * Tracks a file whose creation must be retried. When the file is closed, a Create push action for
 * it is queued with the push synchronizer. Its path comes straight from Initialize and is never
 * looked up again.
 */
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager.Models
{
    public class RetryCreateOpenedDocument : IOpenedDocument
    {
        private readonly IPathHelper              pathHelper;
        private readonly IPushSynchronizer        pushSynchronizer;

        public string DocumentId { get; set; }
        public string FileFullPath { get; set; }

        private string userId;

        public RetryCreateOpenedDocument(IPathHelper pathHelper,
                                         IPushSynchronizer pushSynchronizer)
        {
            this.pathHelper = pathHelper;
            this.pushSynchronizer = pushSynchronizer;
        }

        public RetryCreateOpenedDocument Initialize(string fileFullPath, string userId)
        {
            FileFullPath = fileFullPath;
            this.userId = userId;

            return this;
        }

        public string GetActualFileFullPath()
        {
            // No storage lookup is made, so the manager's existence check depends only on whether
            // this path is on disk.
            return FileFullPath;
        }

        public void OnCloseAction()
        {
            // The path helper turns the absolute path into the root-document path, and isItemFile
            // marks the action as targeting a file.
            var actionInfo = new PushActionInfo(
                PushActionType.Create,
                pathHelper.GetRootDocPath(FileFullPath),
                userId,
                isItemFile: true);
            pushSynchronizer.Enqueue(actionInfo);
        }
    }
}

/*
 * Handles a document that was held back as a zero-byte file and now has content. Execute clears
 * the unsync reason, records the file's current write time and queues a RetryCreate action for the
 * same path, user, envelope and parent ids, passing on the approval flag, so the upload happens in
 * that later action rather than here. Initialize must be called before Execute.
 */
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.UpdateDocument
{
    public class ZeroByteFileGotContentAddedPushActionStrategy : IPushActionStrategy
    {
        readonly IPushSynchronizer pushSynchronizer;
        readonly IFileInfoHelper fileInfoHelper;
        readonly IPathHelper pathHelper;
        SyncItem zeroByteFileSyncItem;
        bool isApproved;

        public ZeroByteFileGotContentAddedPushActionStrategy(IPushSynchronizer pushSynchronizer, IFileInfoHelper fileInfoHelper, IPathHelper pathHelper)
        {
            this.pushSynchronizer = pushSynchronizer;
            this.fileInfoHelper = fileInfoHelper;
            this.pathHelper = pathHelper;
        }

        public ZeroByteFileGotContentAddedPushActionStrategy Initialize(SyncItem zeroByteFileSyncItem, bool isApprovedPushAction)
        {
            this.zeroByteFileSyncItem = zeroByteFileSyncItem;
            this.isApproved = isApprovedPushAction;
            return this;
        }

        public PushActionResult Execute(CancellationToken token = default)
        {
            // Clearing ZeroByteFile keeps the owning update action's zero-byte check from matching
            // this item again.
            zeroByteFileSyncItem.UnsyncReason = UnsyncReasonEntity.None;

            var fileFullPath = pathHelper.GetFileSystemFullPath(zeroByteFileSyncItem.RelativePath);
            zeroByteFileSyncItem.LastModifiedDateUtc = fileInfoHelper.GetLastWriteTimeUtc(fileFullPath);

            pushSynchronizer.Enqueue(GetRetryCreatePushActionInfo());

            return new PushActionResult(wasSkipped: false, wasSuccessfullyExecuted: true);
        }

        /// <summary>
        /// IsItemFile is set to true and IsApproved comes from the flag given to Initialize.
        /// </summary>
        PushActionInfo GetRetryCreatePushActionInfo()
        {
            return new PushActionInfo(PushActionType.RetryCreate, zeroByteFileSyncItem.RelativePath, zeroByteFileSyncItem.UserId)
            {
                ItemEnvelopeId = zeroByteFileSyncItem.EnvelopeId,
                ParentContainerEnvelopeId = zeroByteFileSyncItem.ParentContainerEnvelopeId,
                IsApproved = isApproved,
                IsItemFile = true
            };
        }
    }
}

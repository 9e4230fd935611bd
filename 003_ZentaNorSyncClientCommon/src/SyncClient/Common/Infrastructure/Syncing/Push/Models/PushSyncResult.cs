/*
 * Gathers push action outcomes that may arrive from several threads. A successful web deletion of
 * a file sets a flag that never goes back to false, under a lock. Creations that succeeded locally
 * in a not-synced container go into a concurrent bag. ProcessPushActionResult routes each result
 * by action type, and any other type is ignored.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

using ZentaNor.SyncClient.Common.Helpers;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models
{
    public class PushSyncResult
    {
        /// <summary>
        /// A thread-safe bag, so creation results can be added concurrently without taking
        /// lockObject.
        /// </summary>
        private readonly ConcurrentBag<PushActionInfo> createdNotSyncedItemsWithinNotSyncedFolders;



        public PushSyncResult()
        {
            createdNotSyncedItemsWithinNotSyncedFolders = new ConcurrentBag<PushActionInfo>();
            lockObject = new object();
        }



        /// <summary>
        /// Gets value that indicates whether any synced local document was successfully deleted on web
        /// </summary>
        public bool WasSyncedDocumentSuccessfullyDeleted { get; private set; }

        /// <summary>
        /// PushActionInfos of created not synced items, for which their full paths began with not synced container path.
        /// Process them at the end of push sync. Bag is used because we can walk through them in backward order
        /// </summary>
        public IEnumerable<PushActionInfo> CreatedNotSyncedItemsWithinNotSyncedFolders => createdNotSyncedItemsWithinNotSyncedFolders;



        public void ProcessPushActionResult(PushActionInfoWithResult pushActionInfoWithResult)
        {
            // Deletions are checked first and return early, so a delete type never reaches the
            // Create branch; types that are neither are dropped.
            if (pushActionInfoWithResult.PushActionInfo.ActionType.IsDelete())
            {
                ProcessDeletionPushActionResult(pushActionInfoWithResult);
                return;
            }

            if (pushActionInfoWithResult.PushActionInfo.ActionType == PushActionType.Create)
            {
                ProcessCreationPushActionResult(pushActionInfoWithResult);
            }
        }



        /// <summary>
        /// Guards the read-then-set of WasSyncedDocumentSuccessfullyDeleted, so concurrent deletion
        /// results cannot interleave.
        /// </summary>
        private readonly object lockObject;

        private void ProcessDeletionPushActionResult(PushActionInfoWithResult pushActionInfoWithResult)
        {
            lock (lockObject)
            {
                // Once the flag is true, later deletion results are skipped, so a single
                // qualifying deletion is enough.
                if (WasSyncedDocumentSuccessfullyDeleted)
                {
                    return;
                }

                WasSyncedDocumentSuccessfullyDeleted = CheckIfSyncedDocumentWasSuccessfullyDeletedOnWeb(pushActionInfoWithResult.PushActionInfo, pushActionInfoWithResult.PushActionResult);
            }
        }

        private bool CheckIfSyncedDocumentWasSuccessfullyDeletedOnWeb(PushActionInfo pushActionInfo, PushActionResult pushActionResult)
        {
            // True only for a file whose deletion both succeeded and ran on the web; a folder or a
            // local-only deletion leaves the flag as it was.
            return pushActionInfo.IsItemFile && pushActionResult.WasSuccessfullyExecuted && pushActionResult.WasExecutedOnWeb;
        }

        private void ProcessCreationPushActionResult(PushActionInfoWithResult pushActionInfoWithResult)
        {
            if (CheckIfLocalNotSyncedItemCreation(pushActionInfoWithResult.PushActionResult))
            {
                createdNotSyncedItemsWithinNotSyncedFolders.Add(pushActionInfoWithResult.PushActionInfo);
            }
        }

        private bool CheckIfLocalNotSyncedItemCreation(PushActionResult pushActionResult)
        {
            // Selects creations that succeeded but were not executed on the web, because the item
            // sits in a not-synced container.
            return pushActionResult.IsItemPlacedInNotSyncedContainer && !pushActionResult.WasExecutedOnWeb && pushActionResult.WasSuccessfullyExecuted;
        }
    }
}

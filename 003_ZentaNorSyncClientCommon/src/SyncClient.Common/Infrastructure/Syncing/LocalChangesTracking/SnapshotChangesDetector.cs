/*
 * Turns a file system snapshot and a stored snapshot into push actions. Pairs found by the
 * snapshot matcher report their own changes, stored items left unchecked become deletions, and
 * file system items left unchecked become creations. Deletions and creations are logged with their
 * paths and counts before the combined sequence is returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking
{
    public class SnapshotChangesDetector : ISnapshotChangesDetector
    {
        private readonly ISnapshotsMatcher snapshotsMatcher;
        private readonly IActionLogger actionLogger;

        public SnapshotChangesDetector(ISnapshotsMatcher snapshotsMatcher, IActionLogger actionLogger)
        {
            this.snapshotsMatcher = snapshotsMatcher;
            this.actionLogger = actionLogger;
        }
        public IEnumerable<PushActionInfo> DetectChanges(FileSystemSnapshot fileSystemSnapshot, StorageSnapshot storageSnapshot, CancellationToken token)
        {
            // Deferred: DetectChanges on each matched pair runs only when the returned sequence is
            // enumerated.
            var existingItemsChanges = snapshotsMatcher.GetMatchedSnapshots(fileSystemSnapshot, storageSnapshot, actionLogger, token)
                .SelectMany(matchedSnapshots => matchedSnapshots.DetectChanges());

            // Deletions carry the stored item's envelope id, while creations set none; both set
            // IsItemFile as the inverse of IsDirectory.
            var removedItemsChanges = storageSnapshot.GetNotCheckedSnapshots()
                .Select(trackedItemSnapshot =>
                    new PushActionInfo(PushActionType.Delete, trackedItemSnapshot.RelativePath, trackedItemSnapshot.UserId)
                    {
                        ItemEnvelopeId = trackedItemSnapshot.EnvelopeId,
                        ParentContainerEnvelopeId = trackedItemSnapshot.ParentContainerEnvelopeId,
                        IsItemFile = !trackedItemSnapshot.IsDirectory,
                    });

            // Built from file system items, so only the parent container id is copied onto the
            // creation.
            var newItemsChanges = fileSystemSnapshot.GetNotCheckedSnapshots()
                .Select(newItemSnapshot =>
                    new PushActionInfo(PushActionType.Create, newItemSnapshot.RelativePath, newItemSnapshot.UserId)
                    {
                        ParentContainerEnvelopeId = newItemSnapshot.ParentContainerEnvelopeId,
                        IsItemFile = !newItemSnapshot.IsDirectory,
                    });

            // These Select queries are lazy, so Any, the path list, Count and the final Concat
            // each enumerate them again and build fresh PushActionInfo objects.
            if (removedItemsChanges.Any())
            {
                actionLogger.Log(ActionTextHelper.LocalChangesTrackerFoundDeletedItemsMessage,
                    removedItemsChanges.Select(k => k.ItemRelativePath).ToList(),
                    removedItemsChanges.Count().ToString());
            }

            if (newItemsChanges.Any())
            {
                actionLogger.Log(ActionTextHelper.LocalChangesTrackerFoundNewItemsMessage,
                    newItemsChanges.Select(k => k.ItemRelativePath).ToList(),
                    newItemsChanges.Count().ToString());
            }

            // Result order is changes to matched items, then deletions, then creations, with the
            // token passed along through WithCancellation.
            return existingItemsChanges
                .Concat(removedItemsChanges)
                .Concat(newItemsChanges)
                .WithCancellation(token);
        }
    }
}

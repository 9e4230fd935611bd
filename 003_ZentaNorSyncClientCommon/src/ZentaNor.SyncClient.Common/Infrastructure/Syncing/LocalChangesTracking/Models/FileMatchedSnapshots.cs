/*
 * Compares a file's snapshot from the file system with its stored snapshot and turns the
 * differences into push actions. DetectChanges is an iterator, so its checks run only as the
 * caller enumerates the result. A name change yields a Rename and a changed modification time
 * yields an Update, in that order, and one pair can produce both.
 */
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System.Collections.Generic;
using System.IO;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models
{
    public class FileMatchedSnapshots : ItemMatchedSnapshots
    {
        public FileMatchedSnapshots(ItemSnapshot fileSnapshotFromFileSystem, ItemSnapshot fileSnapshotFromStorage, IActionLogger actionLogger) : base(fileSnapshotFromFileSystem, fileSnapshotFromStorage, actionLogger)
        {
        }

        public override IEnumerable<PushActionInfo> DetectChanges()
        {
            // When the base-class move check is true, both snapshots have IsChecked reset and
            // nothing is yielded, so the rename and update checks are skipped for this pair.
            if (CheckIfItemIsMoved())
            {
                ItemSnapshotFromFileSystem.IsChecked = false;
                ItemSnapshotFromStorage.IsChecked = false;
                yield break;
            }

            if (!CheckIfNameIsTheSame())
            {
                // The previous name is the last segment of the stored relative path, e.g.
                // docs/a.txt gives a.txt.
                string oldName = Path.GetFileName(ItemSnapshotFromStorage.RelativePath);

                yield return new PushActionInfo(PushActionType.Rename, ItemSnapshotFromFileSystem.RelativePath, ItemSnapshotFromFileSystem.UserId, itemPreviousName: oldName)
                {
                    ItemEnvelopeId = ItemSnapshotFromStorage.EnvelopeId,
                    ParentContainerEnvelopeId = ItemSnapshotFromStorage.ParentContainerEnvelopeId,
                    IsItemFile = true
                };
            }

            if (!CheckIfModifiedDateIsTheSame())
            {
                yield return new PushActionInfo(PushActionType.Update, ItemSnapshotFromFileSystem.RelativePath, ItemSnapshotFromFileSystem.UserId)
                {
                    ItemEnvelopeId = ItemSnapshotFromStorage.EnvelopeId,
                    ParentContainerEnvelopeId = ItemSnapshotFromStorage.ParentContainerEnvelopeId,
					IsItemFile = true
                };
            }
        }

        private bool CheckIfModifiedDateIsTheSame()
        {
            // Exact DateTime equality, so a difference of even one tick counts as a modification.
            return ItemSnapshotFromFileSystem.ModificationDateTimeUtc.Equals(ItemSnapshotFromStorage.ModificationDateTimeUtc);
        }
    }
}

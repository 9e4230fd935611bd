/*
 * Compares a folder's file system snapshot with its storage snapshot and yields a Rename push
 * action when only the folder name changed. A change in path depth is treated as a move. In that
 * case no action is yielded and both snapshots are released back to the unchecked state.
 */
using System.Collections.Generic;
using System.IO;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Helpers;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models
{
	public class FolderMatchedSnapshots : ItemMatchedSnapshots
	{
		public FolderMatchedSnapshots(ItemSnapshot folderSnapshotFromFileSystem, ItemSnapshot folderSnapshotFromStorage, IActionLogger actionLogger) : base(folderSnapshotFromFileSystem, folderSnapshotFromStorage, actionLogger)
		{
		}

		public override IEnumerable<PushActionInfo> DetectChanges()
		{
			// DetectChanges is an iterator, so this check, its logging and the flag reset happen
			// only when the result is enumerated.
			if (CheckIfItemIsMoved())
			{
				// Undoes the IsChecked marking done by the base constructor, so both snapshots
				// appear again in GetNotCheckedSnapshots.
				ItemSnapshotFromFileSystem.IsChecked = false;
				ItemSnapshotFromStorage.IsChecked = false;
				yield break;
			}

			// The name test is case-insensitive, so "Docs" renamed to "docs" yields no action.
			if (!CheckIfNameIsTheSame())
			{
				var folderName = Path.GetFileName(ItemSnapshotFromStorage.RelativePath);

				// The current file system path is the rename target, and the storage name is
				// passed as the previous name. The storage envelope and parent ids identify the
				// existing item.
				var renameAction = new PushActionInfo(PushActionType.Rename, ItemSnapshotFromFileSystem.RelativePath, ItemSnapshotFromFileSystem.UserId, folderName)
				{
					ItemEnvelopeId = ItemSnapshotFromStorage.EnvelopeId,
					ParentContainerEnvelopeId = ItemSnapshotFromStorage.ParentContainerEnvelopeId,
					IsItemFile = false
				};

				yield return renameAction;
			}
		}
	}
}

/*
 * Pairs one item's file system snapshot with its storage snapshot and gives subclasses the
 * comparisons for detecting changes. Constructing a pair marks both snapshots as checked, which
 * removes them from the snapshot sets' GetNotCheckedSnapshots results. The helpers log through the
 * action logger whenever they find a difference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Helpers;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models
{
	public abstract class ItemMatchedSnapshots
	{
		protected ItemMatchedSnapshots(
			ItemSnapshot itemSnapshotFromFileSystem,
			ItemSnapshot itemSnapshotFromStorage,
			IActionLogger actionLogger)
		{
			ItemSnapshotFromFileSystem = itemSnapshotFromFileSystem;
			ItemSnapshotFromStorage = itemSnapshotFromStorage;

			// Both snapshots must be non-null, because the flags are set directly here.
			ItemSnapshotFromFileSystem.IsChecked = true;
			ItemSnapshotFromStorage.IsChecked = true;

			this.actionLogger = actionLogger;
		}

		public ItemSnapshot ItemSnapshotFromFileSystem
		{
			get;
		}

		public ItemSnapshot ItemSnapshotFromStorage
		{
			get;
		}

		private readonly IActionLogger actionLogger;

		public abstract IEnumerable<PushActionInfo> DetectChanges();

		protected bool CheckIfNameIsTheSame()
		{
			var itemNameInFileSystem = Path.GetFileName(ItemSnapshotFromFileSystem.RelativePath);
			var itemNameInStorage = Path.GetFileName(ItemSnapshotFromStorage.RelativePath);

			// Only the final path segments are compared, ignoring case, for example "A\Report.txt"
			// and "B\report.txt" count as the same name.
			var isTheSameName = itemNameInFileSystem.Equals(itemNameInStorage, StringComparison.OrdinalIgnoreCase);
			if (!isTheSameName)
			{
				actionLogger.Log(ActionTextHelper.LocalChangesTrackerFoundChangesRenameItemsMessage, itemNameInFileSystem, itemNameInStorage);
			}

			return isTheSameName;
		}

		protected bool CheckIfItemIsMoved()
		{
			// Only path depth is compared, for example "a\b" (2) against "c\d\e" (3) counts as
			// moved, while "a\x" against "b\x" does not.
			var isMoved = GetPathComponentsCount(ItemSnapshotFromStorage) != GetPathComponentsCount(ItemSnapshotFromFileSystem);
			if (isMoved)
			{
				actionLogger.Log(
					ActionTextHelper.LocalChangesTrackerFoundChangesMoveItemsMessage,
					ItemSnapshotFromFileSystem.RelativePath,
					ItemSnapshotFromStorage.RelativePath);
			}

			return isMoved;
		}

		private int GetPathComponentsCount(ItemSnapshot itemSnapshot)
		{
			// Splits on the platform's Path.DirectorySeparatorChar, so the count is the number of
			// segments, for example "a\b\c" gives 3 on Windows.
			return itemSnapshot.RelativePath.Split(Path.DirectorySeparatorChar).Length;
		}
	}
}

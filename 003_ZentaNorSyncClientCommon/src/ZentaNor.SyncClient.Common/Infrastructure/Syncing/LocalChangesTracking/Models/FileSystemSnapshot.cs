/*
 * Indexes a set of item snapshots taken from the local file system, both by relative path and by
 * EnvelopeId. Both indexes hold the same ItemSnapshot objects, so later changes to
 * ParentContainerEnvelopeId or IsChecked show through either one. After building,
 * PopulateParentContainerIdsInSnapshot fills each item's parent envelope from the path index, and
 * GetItemSnapshot relies on those values for envelope lookups. Equality compares the two path
 * indexes entry by entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models
{
	public class FileSystemSnapshot : IEquatable<FileSystemSnapshot>
	{
		public FileSystemSnapshot(ICollection<ItemSnapshot> fileSystemItemsSnapshots)
		{
			ItemsSnapshotsByEnvelopeId = new Dictionary<string, ICollection<ItemSnapshot>>();
			ItemsSnapshotsByRelativePath = new Dictionary<string, ItemSnapshot>();

			PopulateDictionaries(fileSystemItemsSnapshots);
		}

		public IDictionary<string, ICollection<ItemSnapshot>> ItemsSnapshotsByEnvelopeId { get; }

		public IDictionary<string, ItemSnapshot> ItemsSnapshotsByRelativePath { get; }

		/// <summary>
		/// Fills ParentContainerEnvelopeId from the snapshot stored at the parent path;
		/// GetItemSnapshot matches on this value, so it must run before envelope lookups.
		/// </summary>
		public void PopulateParentContainerIdsInSnapshot()
		{
			foreach (var itemSnapshot in ItemsSnapshotsByRelativePath.Values)
			{
				var parentRelativePath = Path.GetDirectoryName(itemSnapshot.RelativePath);
				// Top-level items have an empty parent path, and parents absent from the snapshot
				// are skipped, so those items keep their existing value.
				if (string.IsNullOrWhiteSpace(parentRelativePath) || !ItemsSnapshotsByRelativePath.ContainsKey(parentRelativePath))
				{
					continue;
				}

				var parentSnapshot = ItemsSnapshotsByRelativePath[parentRelativePath];
				// The parent's EnvelopeId may itself be null, in which case the child's value is
				// overwritten with null.
				itemSnapshot.ParentContainerEnvelopeId = parentSnapshot.EnvelopeId;
			}
		}

		/// <summary>
		/// Lazily filtered, so the IsChecked flags are read when the result is enumerated, not when
		/// this method is called.
		/// </summary>
		public IEnumerable<ItemSnapshot> GetNotCheckedSnapshots()
		{
			var notCheckedSnapshots = ItemsSnapshotsByRelativePath.Values.Where(snapshot => !snapshot.IsChecked);
			return notCheckedSnapshots;
		}

		/// <summary>
		/// Items without an EnvelopeId are found by relative path. Items with one are found only by
		/// envelope, with no fallback to the path.
		/// </summary>
		public ItemSnapshot GetItemSnapshot(SyncItem syncItem)
		{
			if (string.IsNullOrWhiteSpace(syncItem.EnvelopeId))
			{
				return ItemsSnapshotsByRelativePath.ContainsKey(syncItem.RelativePath)
					? ItemsSnapshotsByRelativePath[syncItem.RelativePath]
					: null;
			}

			var itemSnapshotFound = ItemsSnapshotsByEnvelopeId.TryGetValue(syncItem.EnvelopeId, out var itemsSnapshot);
			if (itemSnapshotFound)
			{
				// One EnvelopeId can map to several snapshots, for example the same envelope under
				// parents P1 and P2. The one whose parent matches the sync item is chosen, and
				// null is returned when no parent matches.
				return itemsSnapshot.FirstOrDefault(snapshot => snapshot.ParentContainerEnvelopeId == syncItem.ParentContainerEnvelopeId);
			}

			return null;
		}

		private void PopulateDictionaries(ICollection<ItemSnapshot> fileSystemItemsSnapshots)
		{
			foreach (var itemSnapshot in fileSystemItemsSnapshots)
			{
				if (!string.IsNullOrWhiteSpace(itemSnapshot.EnvelopeId))
				{
					PopulateSnapshotsWithEnvelopeId(itemSnapshot);
				}

				// Every snapshot is indexed by path, including those without an envelope;
				// Dictionary.Add throws on a repeated relative path.
				ItemsSnapshotsByRelativePath.Add(itemSnapshot.RelativePath, itemSnapshot);
			}
		}

		private void PopulateSnapshotsWithEnvelopeId(ItemSnapshot fileSystemItemSnapshot)
		{
			var envelopeId = fileSystemItemSnapshot.EnvelopeId;
			if (ItemsSnapshotsByEnvelopeId.ContainsKey(envelopeId))
			{
				ItemsSnapshotsByEnvelopeId[envelopeId].Add(fileSystemItemSnapshot);
			}
			else
			{
				ItemsSnapshotsByEnvelopeId.Add(envelopeId, new List<ItemSnapshot> { fileSystemItemSnapshot });
			}
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as FileSystemSnapshot);
		}

		/// <summary>
		/// The counts are compared first, so a snapshot with a different number of paths fails
		/// without joining.
		/// </summary>
		public bool Equals(FileSystemSnapshot other)
		{
			if (other == null)
			{
				return false;
			}

			if (ItemsSnapshotsByRelativePath.Count != other.ItemsSnapshotsByRelativePath.Count)
			{
				return false;
			}

			// An inner join on the path keys. Keys are unique on both sides, so each path yields
			// at most one pair.
			var samePathsItemsSnapshots = ItemsSnapshotsByRelativePath.Join(
				other.ItemsSnapshotsByRelativePath,
				itemSnapshotByPath => itemSnapshotByPath.Key,
				otherItemSnapshotByPath => otherItemSnapshotByPath.Key,
				(fileSystemItemSnapshot, otherFileSystemItemSnapshot) =>
					new
					{
						ItemSnapshot = fileSystemItemSnapshot.Value,
						OtherItemSnapshot = otherFileSystemItemSnapshot.Value
					}).ToList();

			// Equal counts but fewer joined pairs means some path exists on only one side, for
			// example {a, b} against {a, c} gives one pair, not two.
			if (samePathsItemsSnapshots.Count != ItemsSnapshotsByRelativePath.Count)
			{
				return false;
			}

			// Per-item equality ignores UserId and IsChecked; see ItemSnapshot.Equals.
			var isEqual = samePathsItemsSnapshots.All(samePathItemsSnapshots => samePathItemsSnapshots.ItemSnapshot.Equals(samePathItemsSnapshots.OtherItemSnapshot));
			return isEqual;
		}
	}
}

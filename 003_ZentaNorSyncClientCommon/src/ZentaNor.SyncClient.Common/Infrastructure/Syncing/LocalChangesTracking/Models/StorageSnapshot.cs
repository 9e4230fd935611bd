/*
 * Indexes storage item snapshots by EnvelopeId and keeps those without an envelope in a separate
 * private list. Unlike FileSystemSnapshot it has no path index. GetNotCheckedSnapshots reads both
 * groups to report storage items that no pairing marked as checked.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models
{
	public class StorageSnapshot
	{
		public StorageSnapshot(ICollection<ItemSnapshot> storageItemsSnapshots)
		{
			ItemsSnapshotsByEnvelopeId = new Dictionary<string, ICollection<ItemSnapshot>>();
			snapshotsWithoutEnvelopeId = new List<ItemSnapshot>();

			PopulateDictionaries(storageItemsSnapshots);
		}

		public IDictionary<string, ICollection<ItemSnapshot>> ItemsSnapshotsByEnvelopeId { get; }

		/// <summary>
		/// Lazily evaluated, so the IsChecked state at enumeration time decides the result; the
		/// envelope group is listed before the group without an envelope.
		/// </summary>
		public IEnumerable<ItemSnapshot> GetNotCheckedSnapshots()
		{
			var notCheckedSnapshotsForFilesWithEnvelopes = ItemsSnapshotsByEnvelopeId.Values
				.SelectMany(snapshot => snapshot)
				.Where(snapshot => !snapshot.IsChecked);

			var notCheckedSnapshotsForItemsWithoutEnvelope = snapshotsWithoutEnvelopeId
				.Where(snapshot => !snapshot.IsChecked);

			var notCheckedSnapshots = notCheckedSnapshotsForFilesWithEnvelopes.Union(notCheckedSnapshotsForItemsWithoutEnvelope);
			return notCheckedSnapshots;
		}

		/// <summary>
		/// Holds snapshots whose EnvelopeId is null or whitespace; they are reachable only through
		/// GetNotCheckedSnapshots.
		/// </summary>
		private readonly ICollection<ItemSnapshot> snapshotsWithoutEnvelopeId;

		private void PopulateDictionaries(ICollection<ItemSnapshot> storageItemsSnapshots)
		{
			foreach (var itemSnapshot in storageItemsSnapshots)
			{
				if (!string.IsNullOrWhiteSpace(itemSnapshot.EnvelopeId))
				{
					PopulateSnapshotsWithEnvelopeId(itemSnapshot);
				}
				else
				{
					snapshotsWithoutEnvelopeId.Add(itemSnapshot);
				}
			}
		}

		/// <summary>
		/// Groups snapshots sharing one EnvelopeId into a single list in input order, so duplicate
		/// envelopes are kept rather than rejected.
		/// </summary>
		private void PopulateSnapshotsWithEnvelopeId(ItemSnapshot storageItemSnapshot)
		{
			var envelopeId = storageItemSnapshot.EnvelopeId;
			if (ItemsSnapshotsByEnvelopeId.ContainsKey(envelopeId))
			{
				ItemsSnapshotsByEnvelopeId[envelopeId].Add(storageItemSnapshot);
			}
			else
			{
				ItemsSnapshotsByEnvelopeId.Add(envelopeId, new List<ItemSnapshot> { storageItemSnapshot });
			}
		}
	}
}

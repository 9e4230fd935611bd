/*
 * Records one item's identity and timestamps, from either the file system or storage.
 * ParentContainerEnvelopeId and IsChecked are the only mutable members. The snapshot classes fill
 * in the parent id, and matching code toggles the checked flag. Equality compares identity, path
 * and timestamps but not UserId or IsChecked.
 */
using System;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.LocalChangesTracking.Models
{
	public class ItemSnapshot : IEquatable<ItemSnapshot>
	{
		public ItemSnapshot(
			string userId,
			string envelopeId,
			string parentContainerEnvelopeId,
			string relativePath,
			DateTime? creationDateTimeUtc,
			DateTime modificationDateTimeUtc,
			bool isDirectory)
		{
			UserId = userId;

			EnvelopeId = envelopeId;
			ParentContainerEnvelopeId = parentContainerEnvelopeId;

			RelativePath = relativePath;

			CreationDateTimeUtc = creationDateTimeUtc;
			ModificationDateTimeUtc = modificationDateTimeUtc;

			IsDirectory = isDirectory;

			IsChecked = false;
		}

		public string UserId
		{
			get;
		}

		public string EnvelopeId
		{
			get;
		}

		/// <summary>
		/// Settable because FileSystemSnapshot fills it from the parent path's snapshot after
		/// construction.
		/// </summary>
		public string ParentContainerEnvelopeId
		{
			get;
			set;
		}

		public string RelativePath
		{
			get;
		}

		public DateTime ModificationDateTimeUtc
		{
			get;
		}

		public DateTime? CreationDateTimeUtc
		{
			get;
		}

		public bool IsDirectory
		{
			get;
		}

		/// <summary>
		/// Starts false; ItemMatchedSnapshots sets it true when pairing, and FolderMatchedSnapshots
		/// may reset it.
		/// </summary>
		public bool IsChecked
		{
			get; set;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ItemSnapshot);
		}

		/// <summary>
		/// A null argument, including an object of another type passed through the object overload,
		/// gives false.
		/// </summary>
		public bool Equals(ItemSnapshot other)
		{
			if (other == null)
			{
				return false;
			}

			// Nullable CreationDateTimeUtc values compare equal when both are null, and strings
			// are compared ordinally with case sensitivity.
			if (EnvelopeId == other.EnvelopeId
				&& ParentContainerEnvelopeId == other.ParentContainerEnvelopeId
				&& RelativePath == other.RelativePath
				&& CreationDateTimeUtc == other.CreationDateTimeUtc
				&& ModificationDateTimeUtc == other.ModificationDateTimeUtc
				&& IsDirectory == other.IsDirectory)
			{
				return true;
			}

			return false;
		}
	}
}

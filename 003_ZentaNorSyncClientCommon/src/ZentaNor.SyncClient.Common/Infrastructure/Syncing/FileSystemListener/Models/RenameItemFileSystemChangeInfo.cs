/*
 * Represents a local rename as a Rename push action. The new relative path is kept as
 * ItemRelativePath, and only the previous file name, not its full old path, is kept. The
 * short-name check covers both the new and the old name.
 */
using System.IO;
using System.Diagnostics.CodeAnalysis;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Models
{
	[ExcludeFromCodeCoverage]
	public class RenameItemFileSystemChangeInfo : FileSystemItemChangeInfoBase
	{
		public RenameItemFileSystemChangeInfo(INdSyncRegisteredFileSystemOperationsManager ndSyncRegisteredFileSystemOperationsManager, IPathHelper pathHelper)
			: base(ndSyncRegisteredFileSystemOperationsManager, pathHelper)
		{
		}

		public override FileSystemChangeType ChangeType => FileSystemChangeType.FILE_ACTION_RENAMED_NEW_NAME;

		private string itemPreviousName;

		/// <summary>
		/// Has the same parameter types as the base Initialize but returns this type, so callers
		/// holding the base type reach the base version instead, which leaves itemPreviousName
		/// null.
		/// </summary>
		public RenameItemFileSystemChangeInfo Initialize(string renamedItemRelativePath, string itemRelativePathBeforeRenaming)
		{
			// The one-argument call resolves to the base Initialize, which also sets
			// ItemOldRelativePath to null; the old name lives only in itemPreviousName.
			Initialize(renamedItemRelativePath);
			// For example "Docs\old.txt" stores "old.txt", so the old parent folder is dropped.
			itemPreviousName = Path.GetFileName(itemRelativePathBeforeRenaming);
			return this;
		}

		/// <summary>
		/// Short-circuits, so the previous name is tested only when the new name is not a short
		/// path name.
		/// </summary>
		public override bool CheckIfItemHasShortPathName()
		{
			return base.CheckIfItemHasShortPathName() || PathHelper.CheckIfShortPathName(itemPreviousName);
		}

		public override PushActionInfo ToPushActionInfo(string userId)
		{
			// The new relative path and the previous bare name go to the action, for example
			// "Docs\new.txt" with "old.txt".
			return new PushActionInfo(PushActionType.Rename, ItemRelativePath, userId, itemPreviousName);
		}
	}
}

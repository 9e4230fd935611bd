/*
 * Represents a local file system removal as a Delete push action for the item's relative path. It
 * supplies FILE_ACTION_REMOVED as its change type, which the base class uses when it asks the
 * NdSync operations manager about the change.
 */
using System.Diagnostics.CodeAnalysis;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Models
{
	[ExcludeFromCodeCoverage]
	public class DeleteItemFileSystemChangeInfo : FileSystemItemChangeInfoBase
	{
		public DeleteItemFileSystemChangeInfo(INdSyncRegisteredFileSystemOperationsManager ndSyncRegisteredFileSystemOperationsManager, IPathHelper pathHelper)
			: base(ndSyncRegisteredFileSystemOperationsManager, pathHelper)
		{
		}

		public override FileSystemChangeType ChangeType => FileSystemChangeType.FILE_ACTION_REMOVED;

		public override PushActionInfo ToPushActionInfo(string userId)
		{
			// IsItemFile is left at its default here, unlike the Modify and New variants, so the
			// file or folder distinction is not carried for deletes.
			return new PushActionInfo(PushActionType.Delete, ItemRelativePath, userId);
		}
	}
}

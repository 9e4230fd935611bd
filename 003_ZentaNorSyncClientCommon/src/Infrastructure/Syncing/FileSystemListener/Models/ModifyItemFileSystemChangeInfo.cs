/*
 * Represents a local file content change as an Update push action for the item's relative path. It
 * supplies FILE_ACTION_MODIFIED as the change type for the NdSync check in the base class.
 */
using System.Diagnostics.CodeAnalysis;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Models
{
	[ExcludeFromCodeCoverage]
	public class ModifyItemFileSystemChangeInfo : FileSystemItemChangeInfoBase
	{
		public ModifyItemFileSystemChangeInfo(INdSyncRegisteredFileSystemOperationsManager ndSyncRegisteredFileSystemOperationsManager, IPathHelper pathHelper)
			: base(ndSyncRegisteredFileSystemOperationsManager, pathHelper)
		{
		}

		public override FileSystemChangeType ChangeType => FileSystemChangeType.FILE_ACTION_MODIFIED;

		public override PushActionInfo ToPushActionInfo(string userId)
		{
			// IsItemFile is always true here, without checking the disk, so every modify event is
			// pushed as a file update.
			var pushInfo = new PushActionInfo(PushActionType.Update, ItemRelativePath, userId)
			{
				IsItemFile = true
			};

			return pushInfo;
		}
	}
}

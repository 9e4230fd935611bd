/*
 * Represents a newly created local item as a Create push action, with FILE_ACTION_ADDED as its
 * change type. Its constructor takes the path helper first. Unlike the other variants it inspects
 * the disk when building the action, to decide whether the new item is a file.
 */
using System.Diagnostics.CodeAnalysis;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Models
{
	[ExcludeFromCodeCoverage]
	public class NewItemFileSystemChangeInfo : FileSystemItemChangeInfoBase
	{
		public NewItemFileSystemChangeInfo(IPathHelper pathHelper, INdSyncRegisteredFileSystemOperationsManager ndSyncRegisteredFileSystemOperationsManager)
			: base(ndSyncRegisteredFileSystemOperationsManager, pathHelper)
		{
			this.pathHelper = pathHelper;
		}

		public override FileSystemChangeType ChangeType => FileSystemChangeType.FILE_ACTION_ADDED;

		private readonly IPathHelper pathHelper;

		public override PushActionInfo ToPushActionInfo(string userId)
		{
			// The relative path is resolved to a full path because IsPathToFile works on the real
			// location at push-building time.
			var path = pathHelper.GetFileSystemFullPath(ItemRelativePath);

			// IsPathToFile returns a nullable bool; GetValueOrDefault turns null into false, so an
			// item whose kind cannot be determined is pushed as a folder.
			var pushInfo = new PushActionInfo(PushActionType.Create, ItemRelativePath, userId)
			{
				IsItemFile = pathHelper.IsPathToFile(path).GetValueOrDefault()
			};

			return pushInfo;
		}
	}
}

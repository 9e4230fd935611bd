/*
 * Holds the shared state for one watched file system change: the item's relative path and the old
 * path. Each subclass fixes its ChangeType and builds the PushActionInfo. Callers construct an
 * instance through a subclass, then call Initialize to set the paths before any path-dependent
 * member runs. Until then ItemRelativePath is null, and so are the values derived from it.
 */
using System.IO;
using System.Diagnostics.CodeAnalysis;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Models
{
	[ExcludeFromCodeCoverage]
	public abstract class FileSystemItemChangeInfoBase
	{
		protected FileSystemItemChangeInfoBase(INdSyncRegisteredFileSystemOperationsManager ndSyncRegisteredFileSystemOperationsManager, IPathHelper pathHelper)
		{
			this.ndSyncRegisteredFileSystemOperationsManager = ndSyncRegisteredFileSystemOperationsManager;
			PathHelper = pathHelper;
		}

		public abstract FileSystemChangeType ChangeType
		{
			get;
		}

		protected IPathHelper PathHelper
		{
			get;
		}

		public virtual string ItemRelativePath
		{
			get;
			protected set;
		}

		public virtual string ItemOldRelativePath
		{
			get;
			protected set;
		}

		/// <summary>
		/// Derived from the item path on each read, for example "Docs\a.txt" gives "Docs", while a
		/// top-level "a.txt" gives an empty string.
		/// </summary>
		public string ParentFolderRelativePath => Path.GetDirectoryName(ItemRelativePath);

		private readonly INdSyncRegisteredFileSystemOperationsManager ndSyncRegisteredFileSystemOperationsManager;

		/// <summary>
		/// Returns this, so construction and initialization can be chained; omitting the second
		/// argument resets ItemOldRelativePath to null.
		/// </summary>
		public virtual FileSystemItemChangeInfoBase Initialize(string itemRelativePath, string itemOldRelativePath = null)
		{
			ItemRelativePath = itemRelativePath;
			ItemOldRelativePath = itemOldRelativePath;
			return this;
		}

		/// <summary>
		/// Passes the current path and this subclass's ChangeType to the manager and returns its
		/// answer unchanged, so the result depends on the concrete change type.
		/// </summary>
		public virtual bool CheckIfFileSystemChangeDoneByNdSync()
		{
			return ndSyncRegisteredFileSystemOperationsManager.RemoveRegisteredFileSystemOperation(ItemRelativePath, ChangeType);
		}

		public abstract PushActionInfo ToPushActionInfo(string userId);

		/// <summary>
		/// Only the last path segment is tested, for example "Docs\a.txt" checks "a.txt", so short
		/// forms in parent folders are not considered here.
		/// </summary>
		public virtual bool CheckIfItemHasShortPathName()
		{
			var itemName = Path.GetFileName(ItemRelativePath);
			return PathHelper.CheckIfShortPathName(itemName);
		}
	}
}

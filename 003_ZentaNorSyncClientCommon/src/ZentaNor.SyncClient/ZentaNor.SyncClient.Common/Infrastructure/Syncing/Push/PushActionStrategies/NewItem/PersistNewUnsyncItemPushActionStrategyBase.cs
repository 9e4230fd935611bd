/*
 * Shared flow for recording a new local file or folder as not synchronized. A derived class calls
 * Initialize with the item's relative path and parent ids, and Initialize also resolves the full
 * local path. Execute then runs in a fixed order: notify, save the item in storage, tag the file
 * system entry with an "EnvId" alternate stream holding the saved envelope id, and copy the
 * last-write time onto the saved item. Derived classes change the notification, the saved item and
 * the returned result through the abstract and virtual hooks.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.NewItem
{
	using System.IO;
	using System.Linq;
	using System.Threading;

	using DAL;
	using DAL.DbSetExtensions;
	using DAL.Models;
	using AbstractEntity;
	using Models;

	public abstract class PersistNewUnsyncItemPushActionStrategyBase : IPushActionStrategy
	{
		#region Private members

		private readonly IFileInfoHelper fileInfoHelper;
		private readonly IPathHelper pathHelper;
		private readonly IAlternateDataStreamManager alternateDataStreamManager;
		private readonly IEnvironmentHelper environmentHelper;
		private readonly IPushSynchronizer pushSynchronizer;

		/// <summary>
		/// Full local path resolved in Initialize; every later file-time, stream and enumeration
		/// call uses it.
		/// </summary>
		private string itemFullPath;
		private bool isItemContainer;
		private string parentContainerId;
		private string userId;
		private INdSyncStorage ndSyncStorage;
		/// <summary>
		/// Set only when the item comes with a previous relative path; together with
		/// isItemContainer it decides whether Execute enqueues the item's contents.
		/// </summary>
		private string itemOldRelativePath;

		#endregion

		#region Protected methods

		protected abstract void ShowNotification();

		#endregion

		#region Constructors

		protected PersistNewUnsyncItemPushActionStrategyBase(
			IFileInfoHelper fileInfoHelper,
			IPathHelper pathHelper,
			IAlternateDataStreamManager alternateDataStreamManager,
			IEnvironmentHelper environmentHelper,
			IPushSynchronizer pushSynchronizer)
		{
			this.fileInfoHelper = fileInfoHelper;
			this.pathHelper = pathHelper;
			this.alternateDataStreamManager = alternateDataStreamManager;
			this.environmentHelper = environmentHelper;
			this.pushSynchronizer = pushSynchronizer;
		}

		#endregion

		#region Protected properties

		protected string ItemRelativePath { get; private set; }

		#endregion

		#region Protected methods

		protected void Initialize(
			string itemRelativePath,
			bool isItemContainer,
			string parentContainerId,
			string userId,
			INdSyncStorage ndSyncStorage,
			string itemOldRelativePath = null)
		{
			ItemRelativePath = itemRelativePath;
			itemFullPath = pathHelper.GetFileSystemFullPath(itemRelativePath);
			this.isItemContainer = isItemContainer;
			this.parentContainerId = parentContainerId;
			this.userId = userId;
			this.ndSyncStorage = ndSyncStorage;
			this.itemOldRelativePath = itemOldRelativePath;
		}

		#endregion

		#region Implementation of IPushActionStrategy

		public PushActionResult Execute(CancellationToken token = default(CancellationToken))
		{
			ShowNotification();
			var itemSyncItem = PersistNotSyncedItem();
			// The stream value is the envelope id of the item just saved, so the save must come
			// before this call.
			CreateAlternateStream(itemSyncItem.EnvelopeId);
			itemSyncItem.LastModifiedDateUtc = fileInfoHelper.GetLastWriteTimeUtc(itemFullPath);

			// For a folder with an old path, every file and folder below it, at all depths, is
			// queued as a Create push action for the same user. A plain new item, or a file with
			// an old path, enqueues nothing.
			if (!string.IsNullOrEmpty(itemOldRelativePath) && isItemContainer)
			{
				var pushActionInfos = environmentHelper.EnumerateFileSystemEntries(itemFullPath, SearchOption.AllDirectories).Select(GetCreationPushActionInfo);
				pushSynchronizer.Enqueue(pushActionInfos);
			}

			return GetExecutedPushActionResult();
		}

		private PushActionInfo GetCreationPushActionInfo(string itemFullPath)
		{
			return new PushActionInfo(PushActionType.Create, pathHelper.GetRootDocPath(itemFullPath), userId)
			{
				IsItemFile = pathHelper.IsPathToFile(itemFullPath) ?? false
			};
		}

		#endregion

		protected virtual SyncItem PersistNotSyncedItem()
		{
			var itemCreationTimeUtc = fileInfoHelper.GetCreationTimeUtc(itemFullPath);
			var itemLastModificationTimeUtc = fileInfoHelper.GetLastWriteTimeUtc(itemFullPath);
			var itemSyncItem = ndSyncStorage.SyncItems.SaveNotSynchronizedItem(ItemRelativePath,
				parentContainerId,
				itemCreationTimeUtc,
				itemLastModificationTimeUtc,
				userId,
				isItemContainer);

			return itemSyncItem;
		}

		protected virtual PushActionResult GetExecutedPushActionResult()
		{
			return new PushActionResult(false, true, false, true);
		}

		private void CreateAlternateStream(string itemId)
		{
			alternateDataStreamManager.CreateAltStream(itemFullPath, "EnvId", itemId);
		}
	}
}

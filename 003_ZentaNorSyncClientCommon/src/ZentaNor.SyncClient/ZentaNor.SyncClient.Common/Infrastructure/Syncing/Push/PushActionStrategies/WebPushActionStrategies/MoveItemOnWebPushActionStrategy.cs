/*
 * Moves a file or folder to another parent container on the server, then updates local storage to
 * match. Initialize stores the item, its new and old parent sync items and the storage, and every
 * later call reads them. On success the item's storage records move under the new parent. On
 * failure the item is moved back on disk and the user sees error balloons. Calls share a lock tied
 * to the old parent's envelope id.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies
{
	using System.IO;
	using System.Linq;
	using System.Threading;

	using DAL;
	using DAL.DbSetExtensions;
	using DAL.Models;
	using Rest.Contracts.Enums;
	using Rest.Contracts.Models;
	using Rest.Contracts.Models.V2;
	using AbstractEntity;
	using NDSyncClientSynchronizer;
	using Helpers;
	using Models.PostRequests;
	using Properties;

	public class MoveItemOnWebPushActionStrategy : WebPushActionStrategy<OperationResult>
	{
		#region Private members

		private readonly INdSyncClient ndSyncClient;
		private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
		private readonly IPathHelper pathHelper;
		private readonly INotificationProvider notificationProvider;
		private readonly IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter;
		private readonly IActionLogger actionLogger;
		private readonly INDSyncClientLocker syncClientLocker;

		private SyncItem syncItem;
		private SyncItem newParentContainerSyncItem;
		private SyncItem oldParentContainerSyncItem;
		private INdSyncStorage ndSyncStorage;

		#endregion

		#region Constructors

		public MoveItemOnWebPushActionStrategy(INdSyncClient ndSyncClient,
			INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
			IPathHelper pathHelper,
			INotificationProvider notificationProvider,
			IActionLogger actionLogger,
			IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter,
			INDSyncClientLocker syncClientLocker)
		{
			this.ndSyncClient = ndSyncClient;
			this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
			this.pathHelper = pathHelper;
			this.notificationProvider = notificationProvider;
			this.recentlySyncedDocumentsAdapter = recentlySyncedDocumentsAdapter;
			this.actionLogger = actionLogger;
			this.syncClientLocker = syncClientLocker;
		}

		#endregion

		#region Public methods

		public MoveItemOnWebPushActionStrategy Initialize(SyncItem syncItem,
			SyncItem newParentContainerSyncItem,
			SyncItem oldParentContainerSyncItem,
			INdSyncStorage ndSyncStorage)
		{
			this.syncItem = syncItem;
			this.oldParentContainerSyncItem = oldParentContainerSyncItem;
			this.ndSyncStorage = ndSyncStorage;
			this.newParentContainerSyncItem = newParentContainerSyncItem;

			return this;
		}

		#endregion

		#region Implementation of WebPushActionStrategy<out OperationResult>

		public override OperationResult ExecutePushActionOnWeb(CancellationToken token = default(CancellationToken))
		{
			actionLogger.Log(ActionTextHelper.MovingItemOnServerStartedFormat, syncItem.LocalName, oldParentContainerSyncItem.RelativePath,
				newParentContainerSyncItem.RelativePath);
			var moveRequest = new MovePostRequest(oldParentContainerSyncItem, newParentContainerSyncItem, syncItem);

			var postCommandsOperationResult = ndSyncClient.CallRestSafely(client => client.PostCommands(moveRequest));

			// A post can succeed yet carry command errors, and only the first command result is
			// checked. Example: a successful post whose first result holds one error returns
			// MappingFailed with that error's description instead of the original result.
			if (postCommandsOperationResult.IsSuccessful && postCommandsOperationResult.Result != null &&
			    postCommandsOperationResult.Result.Results.Any() && postCommandsOperationResult.Result.Results.FirstOrDefault()?.Errors != null &&
			    postCommandsOperationResult.Result.Results.FirstOrDefault()?.Errors.Any() == true)
				return new OperationResult
				{
					Status = OperationStatus.MappingFailed,
					StatusMessage = postCommandsOperationResult.Result.Results.FirstOrDefault()?.Errors.FirstOrDefault()?.Description
				};

			return postCommandsOperationResult;
		}

		public override void HandleSuccessfulResult(OperationResult moveSuccessfulResult, CancellationToken token = default(CancellationToken))
		{
			actionLogger.Log(ActionTextHelper.MovingItemOnServerSucceededFormat, syncItem.LocalName, oldParentContainerSyncItem.RelativePath,
				newParentContainerSyncItem.RelativePath);

			// A folder needs its own paths and all descendant records updated, while a document
			// only needs its own sync item changed.
			if (syncItem.IsContainer)
				MoveContainerInStorage();
			else
				MoveDocumentInStorage();
		}

		private void MoveContainerInStorage()
		{
			// Containers are loaded once for this user, and the moved container and its new parent
			// are then looked up in that list by envelope id.
			var containers = ndSyncStorage.NdContainers.Where(c => c.UserId == syncItem.UserId).ToList();
			var containerToUpdate = containers.FirstOrDefault(c => c.EnvelopeId == syncItem.EnvelopeId);
			var newParentContainer = containers.FirstOrDefault(c => c.EnvelopeId == newParentContainerSyncItem.EnvelopeId);

			var oldContainerLocalPath = containerToUpdate.ContainerLocalPath;
			// The new local path joins the new parent's local path and the container's name. For
			// example, parent "Sync\\B" with name "X" gives "Sync\\B\\X"; the server path is built
			// the same way from NdName.
			var newContainerLocalPath = Path.Combine(newParentContainer.ContainerLocalPath, containerToUpdate.LocalName);

			containerToUpdate.LocalName = containerToUpdate.LocalName;
			containerToUpdate.ContainerLocalPath = newContainerLocalPath;
			containerToUpdate.ContainerNdPath = Path.Combine(newParentContainer.ContainerNdPath, containerToUpdate.NdName);
			containerToUpdate.ParentContainerEnvelopeId = newParentContainer.EnvelopeId;

			ndSyncStorage.NdContainers.UpdateChildNdContainersPaths(containerToUpdate);

			var syncItemContainerToUpdate = ndSyncStorage.SyncItems.GetSynchronizedItemsByEnvelopeId(syncItem.EnvelopeId, syncItem.UserId)
				.FirstOrDefault();
			if (syncItemContainerToUpdate != null)
			{
				syncItemContainerToUpdate.ParentContainerEnvelopeId = newParentContainer.EnvelopeId;
				syncItemContainerToUpdate.LocalPath = newParentContainer.ContainerLocalPath;
				syncItemContainerToUpdate.LocalName = containerToUpdate.LocalName;
			}

			// The old local path was read before the container changed, because this update needs
			// both the old and the new path.
			ndSyncStorage.SyncItems.UpdateChildLocalPathsAfterChangingParentFolderPath(
				oldContainerLocalPath,
				newContainerLocalPath,
				syncItem.UserId);

			// The container record moves in the recently synced list, and any long-path not-synced
			// record for the item is removed. The overlay icon is flagged for refresh.
			ndSyncStorage.NotSyncedItems.DeleteLongPathItem(syncItem.EnvelopeId, syncItem.UserId);
			recentlySyncedDocumentsAdapter.MoveFolder(syncItem);
			ShouldItemOverlayIconBeUpdated = true;
		}

		private void MoveDocumentInStorage()
		{
			// The built path ends with the item's own local name, so LocalName stays the same.
			// LocalPath becomes the new parent's relative path, and the item is marked as changed
			// by push sync at the current UTC time.
			var navigationPath = pathHelper.GetFileSystemFullPath(newParentContainerSyncItem.RelativePath) + "\\" + syncItem.LocalName;

			syncItem.LocalName = Path.GetFileName(navigationPath);
			syncItem.LocalPath = newParentContainerSyncItem.RelativePath;
			syncItem.ParentContainerEnvelopeId = newParentContainerSyncItem.EnvelopeId;
			syncItem.ModificationSource = ModificationSourceEntity.PushSync;
			syncItem.LastUpdatedDateUtc = System.DateTime.UtcNow;

			recentlySyncedDocumentsAdapter.MoveDocument(syncItem);
			ShouldItemOverlayIconBeUpdated = true;
		}

		private void RevertChanges(string message)
		{
			actionLogger.Log(ActionTextHelper.MovingItemOnServerNotSucceededFormat, syncItem.LocalName, oldParentContainerSyncItem.RelativePath,
				newParentContainerSyncItem.RelativePath, message);

			// The old parent folder is recreated on disk if it is missing, then the item is moved
			// from its new location back to the path built from its stored relative path. If the
			// old folder path resolves to null, the method returns early: nothing is moved back
			// and no balloon is shown.
			var oldNavigationPath = pathHelper.GetFileSystemFullPath(oldParentContainerSyncItem.RelativePath);
			if (!pathHelper.DirectoryExists(oldNavigationPath))
			{
				if (oldNavigationPath == null)
				{
					return;
				}

				ndSyncFileSystemOperationHelper.CreateDirectoryTree(new DirectoryInfo(oldNavigationPath));
			}

			var newNavigationPath = pathHelper.GetFileSystemFullPath(newParentContainerSyncItem.RelativePath + "\\" + syncItem.LocalName);
			var oldFilePath = pathHelper.GetFileSystemFullPath(syncItem.RelativePath);
			ndSyncFileSystemOperationHelper.MoveItem(newNavigationPath, oldFilePath, false, true);
			notificationProvider.ShowErrorBalloonMessageForItem(syncItem.LocalName, string.Format(Resources.MoveItemRevertMessageFormat, message));
		}

		public override void HandleNotSuccessfulResult(OperationResult notSuccessfulResult, CancellationToken token = default(CancellationToken))
		{
			// The revert shows its own balloon with the server message first, and then a second
			// balloon names the item's relative path.
			RevertChanges(notSuccessfulResult.StatusMessage);
			notificationProvider.ShowErrorBalloonMessageForItem(syncItem.LocalName, string.Format(Resources.MoveItemOnServerFailedMessageFormat, syncItem.RelativePath));
		}

		public override object GetWebPushActionLockObject()
		{
			return syncClientLocker.GetLockObject(oldParentContainerSyncItem.EnvelopeId);
		}

		#endregion
	}
}

/*
 * Chooses the push strategy for an item that was moved locally, starting from the tracked record
 * at the item's old path. If that record is synchronized, it checks the old and new parent
 * containers, the actions filter, whether the destination is already tracked and the web size
 * limit. From these it chooses a skip, an undo or a move on the web. If the record exists but is
 * not synchronized, it either undoes a replacement or deletes the old records and falls through.
 * With no record, or after that fall-through, the item is handled as new at its new path.
 * GetPushActionStrategy sets ItemSyncInfo, IsItemFile and the parent fields as it goes, and the
 * private helpers read them, so they only hold meaning inside that call.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.MoveItem;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.NewItem;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies;
using SearchOption = System.IO.SearchOption;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions
{
	public class MoveItemPushAction : PushActionBase
	{
		private readonly IUnityContainer unityContainer;
		private readonly IPathHelper pathHelper;
		private readonly IActionLogger actionLogger;
		private readonly IFileInfoHelper fileInfoHelper;
		private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
		private readonly IEnvironmentHelper environmentHelper;
		private readonly ISyncItemRemover syncItemRemover;
		private readonly IPushActionsFilter pushActionsFilter;

		/// <summary>
		/// These are filled during GetPushActionStrategy and passed into the chosen strategy. They
		/// stay null until that method runs.
		/// </summary>
		private SyncItem parentContainerSyncItem;
		private SyncItem oldParentContainerSyncItem;
		private NdContainer parentNdContainer;

		public MoveItemPushAction(IUnityContainer unityContainer, IPathHelper pathHelper, IActionLogger actionLogger,
			IFileInfoHelper fileInfoHelper, INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
			IPushActionsFilter pushActionsFilter, IEnvironmentHelper environmentHelper, ISyncItemRemover syncItemRemover)
		{
			this.unityContainer = unityContainer;
			this.pathHelper = pathHelper;
			this.actionLogger = actionLogger;
			this.fileInfoHelper = fileInfoHelper;
			this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
			this.environmentHelper = environmentHelper;
			this.syncItemRemover = syncItemRemover;
			this.pushActionsFilter = pushActionsFilter;
		}

		/// <summary>
		/// This is recomputed from the relative path on every access.
		/// </summary>
		protected virtual string ItemFullPath => pathHelper.GetFileSystemFullPath(ActionInfo.ItemRelativePath);

		public override string ItemRelativePath => ActionInfo.ItemRelativePath;

		public override PushActionType Type => PushActionType.Move;

		public override PushActionBase Initialize(PushActionInfo pushActionInfo)
		{
			base.Initialize(pushActionInfo);

			return this;
		}

		public override IPushActionStrategy GetPushActionStrategy(INdSyncStorage ndSyncStorage)
		{
			// The moved item is found by where it used to be, so ItemSyncInfo is null when the old
			// path was never tracked.
			ItemSyncInfo = GetMovedItemSyncInfo(ndSyncStorage);
			parentContainerSyncItem = GetParentContainerSyncItem(ndSyncStorage);

			if (ItemSyncInfo != null)
			{
				// If the record found at the old path already carries the new path, there is
				// nothing to push, and the action is skipped.
				if (ItemSyncInfo.RelativePath == ItemRelativePath)
				{
					actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Skip move from undo change after move");

					return new EmptyPushActionStrategy(PushActionSkipReason.MoveFromUndoChangeAfterMove);
				}

				// For an existing record, the file or folder flag comes from the database, not the
				// file system.
				IsItemFile = !ItemSyncInfo.IsContainer;

				if (ItemSyncInfo.IsSynchronized)
				{
					oldParentContainerSyncItem = GetOldParentContainerSyncItem(ndSyncStorage);

					// Both the new and the old parent must exist and be linked and synchronized.
					// If any one of these six checks fails, the move is undone.
					if (parentContainerSyncItem == null || !parentContainerSyncItem.IsLinked ||
					    !parentContainerSyncItem.IsSynchronized || oldParentContainerSyncItem == null ||
					    !oldParentContainerSyncItem.IsLinked || !oldParentContainerSyncItem.IsSynchronized)
					{
						actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Undo move in unsync folder");

						return unityContainer.Resolve<UndoMovePushActionStrategy>().Initialize(ItemRelativePath, ItemOldRelativePath,
							IsItemFile);
					}

					// A filtered-out move of a synced item is undone with the old parent passed
					// in, unlike the later filter check, which only skips.
					if (!pushActionsFilter.CheckIfActionShouldBeProcessed(ActionInfo))
					{
						actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage,
							"Undo move when action should not be processed");
						return unityContainer.Resolve<UndoMoveWithTooLongPathPushActionStrategy>()
							.Initialize(ItemRelativePath, ItemOldRelativePath, oldParentContainerSyncItem, UserId, ndSyncStorage);
					}

					// The destination path is already tracked. A file is treated as a replacement
					// and undone. A folder is skipped, deleted on the web, or skipped, depending
					// on the next checks.
					if (DoesFileAlreadyExistsIntheDestination(ndSyncStorage))
					{
						if (IsItemFile)
						{
							actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage,
								"Skip move from undo change after replacement");

							return unityContainer.Resolve<UndoReplacementPushActionStrategy>()
								.Initialize(ItemRelativePath, ItemOldRelativePath, UserId, ndSyncStorage);
						}

						if (Directory.Exists(ItemSyncInfo.RelativePath))
						{
							actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage,
								"Moved folder already exists on source folder");

							return new EmptyPushActionStrategy(PushActionSkipReason.MoveFolderAlreadyExists);
						}

						// A folder record with no children left under its envelope is removed on
						// the web. Otherwise the move is skipped so the files still in the target
						// are kept.
						if (!ndSyncStorage.SyncItems.GetChildItems(ItemSyncInfo.EnvelopeId, UserId).Any())
						{
							actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Moved folder already exists");

							return unityContainer.Resolve<DeleteContainerAfterMoveItsItemsOnWebPushActionStrategy>()
								.Initialize(ItemSyncInfo, ndSyncStorage);
						}

						actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "In target folder exists files");

						return new EmptyPushActionStrategy(PushActionSkipReason.ThereAreFilesInTargetFolder);
					}

					parentNdContainer = GetParentNdContainer(ndSyncStorage);

					// The size check runs only for files, and only when the new parent's container
					// is found. If the container is null, the move goes ahead without a size
					// check.
					if (parentNdContainer != null && IsItemFile && !environmentHelper.DoesFileSizeFitInNdWebSizeLimit(ItemFullPath,
						parentNdContainer.GetCabinetId()))
					{
						actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage,
							"Undo move when file is bigger then allowed in the destination.");

						return unityContainer.Resolve<UndoMovePushActionStrategy>()
							.Initialize(ItemRelativePath, ItemOldRelativePath, IsItemFile);
					}

					actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage,
						"Item is synced and folder destination is synced");

					return unityContainer.Resolve<MoveItemOnWebPushActionStrategy>().Initialize(ItemSyncInfo,
						parentContainerSyncItem, oldParentContainerSyncItem, ndSyncStorage);
				}
				
				// This is a record that was never synchronized. A file whose new path is already
				// tracked, under a synchronized parent, is treated as an undone replacement.
				if (parentContainerSyncItem != null && parentContainerSyncItem.IsSynchronized && ndSyncStorage.SyncItems.GetTrackedItemsByPath(ItemRelativePath, UserId).Any() && IsItemFile)
				{
					actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage,
						"Skip move from undo change after replacement from unsync folder");

					return unityContainer.Resolve<UndoReplacementPushActionStrategy>()
						.Initialize(ItemRelativePath, ItemOldRelativePath, UserId, ndSyncStorage);
				}

				// Otherwise the stale records under the old path are deleted, and the code falls
				// through to handle the item as new.
				ClearOldInfoFromStorageWithChild(ndSyncStorage);
			}

			// A null result means nothing exists at the new path, while true or false tells a file
			// from a folder.
			var isFile = pathHelper.IsPathToFile(ItemFullPath);

			if (isFile == null)
			{
				actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "File does not exists");

				return new EmptyPushActionStrategy(
					PushActionSkipReason.ItemNotFoundOnFileSystem);
			}

			// Unlike the synced branch, a filtered-out item here is only skipped, not moved back.
			if (!pushActionsFilter.CheckIfActionShouldBeProcessed(ActionInfo))
			{
				actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Skip move files which should not be processed");

				return new EmptyPushActionStrategy(PushActionSkipReason.ItemIsDesktopIniFile);
			}

			// From here on, the file or folder flag comes from the file system, replacing any
			// value taken from the record.
			IsItemFile = isFile.Value;

			// With no parent sync item, the parent is looked up as a local container. Without one,
			// the old records are deleted and the action is skipped. With one, the item is created
			// as unsynchronized under that container.
			if (parentContainerSyncItem == null)
			{
				parentNdContainer = GetParentNdContainer(ndSyncStorage);

				if (parentNdContainer == null)
				{
					ClearOldInfoFromStorageWithChild(ndSyncStorage);

					actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage,
						"Parent container is not found in DB and source file unsynced");

					return new EmptyPushActionStrategy(
						PushActionSkipReason.ItemNotFoundInDatabase);
				}

				actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage,
					"Parent container is not synced and source file unsynced");

				return unityContainer.Resolve<NewUnsyncItemPushActionStrategy>()
					.Initialize(ItemRelativePath, parentNdContainer, !IsItemFile, ndSyncStorage, ItemOldRelativePath);
			}

			if (!parentContainerSyncItem.IsLinked)
			{
				return new EmptyPushActionStrategy(PushActionSkipReason.ItemNotLinkedWithServer);
			}

			if (!parentContainerSyncItem.IsSynchronized)
			{
				actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage,
					"Parent container is not synchronized and source file unsynced");

				return unityContainer.Resolve<NewUnsyncItemPushActionStrategy>()
					.Initialize(ItemRelativePath, parentContainerSyncItem, !IsItemFile, ndSyncStorage, ItemOldRelativePath);
			}

			// Only a linked and synchronized parent reaches the create-on-web strategies.
			return !IsItemFile ? GetPushStrategyForNewContainer(ndSyncStorage) : GetPushStrategyForNewDocument(ndSyncStorage);
		}

		private bool DoesFileAlreadyExistsIntheDestination(INdSyncStorage ndSyncStorage)
		{
			return ndSyncStorage.SyncItems.GetTrackedItemsByPath(ItemRelativePath, UserId).Any();
		}

		private void ClearOldInfoFromStorageWithChild(INdSyncStorage ndSyncStorage)
		{
			// The record's IsContainer decides when there is a record, and IsItemFile decides when
			// there is none. Nothing is deleted when the old path is null.
			if (ItemSyncInfo == null ? IsItemFile : !ItemSyncInfo.IsContainer)
			{
				if (ItemOldRelativePath != null)
					syncItemRemover.DeleteSynchronizedDocumentByRelativePath(ItemOldRelativePath, ndSyncStorage, UserId, true);
			}
			else if (ItemOldRelativePath != null)
			{
				// For a folder, the container tree and any document record at the old path go
				// first. Then every entry now under the new folder is mapped back to its old path
				// and deleted.
				syncItemRemover.DeleteNdContainerFolderWithChildByRelativePath(ItemOldRelativePath, ndSyncStorage, UserId, true);
				syncItemRemover.DeleteSynchronizedDocumentByRelativePath(ItemOldRelativePath, ndSyncStorage, UserId, true);

				foreach (string relativePath in environmentHelper.EnumerateFileSystemEntries(ItemFullPath,
					SearchOption.AllDirectories))
				{
					// Example: new full path "C:\S\B", old path "A" and entry "C:\S\B\x\y.txt".
					// The substring is "\x\y.txt", trimming gives "x\y.txt", and the result is
					// "A\x\y.txt".
					string itemOldPath = ItemOldRelativePath + "\\" + relativePath.Substring(ItemFullPath.Length).TrimStart('\\', '/');
					syncItemRemover.DeleteSynchronizedDocumentByRelativePath(itemOldPath, ndSyncStorage, UserId, true);
				}
			}
		}

		private IPushActionStrategy GetPushStrategyForNewContainer(INdSyncStorage ndSyncStorage)
		{
			// The parent container is always fetched again here, which replaces any earlier value.
			parentNdContainer = GetParentNdContainer(ndSyncStorage);

			if (parentNdContainer == null)
			{
				actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Parent container is not found in DB");

				return new EmptyPushActionStrategy(PushActionSkipReason.ParentContainerNotFoundInDatabase);
			}

			actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Default resolve");

			return unityContainer.Resolve<CreateNewContainerOnWebPushActionStrategy>().Initialize(ItemFullPath,
				parentContainerSyncItem, parentNdContainer, ndSyncStorage, ItemOldRelativePath);
		}

		private IPushActionStrategy GetPushStrategyForNewDocument(INdSyncStorage ndSyncStorage)
		{
			// Empty files are branched off before the container lookup and the size check, so
			// neither runs for them.
			if (CheckIfFileIsEmpty())
			{
				if (ndSyncFileSystemOperationHelper.FileInUse(ItemFullPath))
				{
					actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Empty file used by process");

					return unityContainer.Resolve<NewDocumentFileIsUsedByAnotherProcessPushActionStrategy>().Initialize(ItemFullPath,
						UserId);
				}

				actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Empty is file");

				return unityContainer.Resolve<NewDocumentFileIsEmptyPushActionStrategy>()
					.Initialize(ItemRelativePath, parentContainerSyncItem, ndSyncStorage);
			}

			// The container found earlier in the same call is reused when set, which avoids a
			// second lookup.
			parentNdContainer = parentNdContainer ?? GetParentNdContainer(ndSyncStorage);

			if (parentNdContainer == null)
			{
				actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Parent container is not found in DB");

				return new EmptyPushActionStrategy(PushActionSkipReason.ParentContainerNotFoundInDatabase);
			}

			if (!environmentHelper.DoesFileSizeFitInNdWebSizeLimit(ItemFullPath, parentNdContainer.GetCabinetId()))
			{
				actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "File Size Does not Fit In Nd Web Size Limit");

				return unityContainer.Resolve<NewDocumentExceedsSizeLimitationPushActionStrategy>().Initialize(ItemRelativePath,
					parentContainerSyncItem, ndSyncStorage);
			}

			actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Default resolve");

			return unityContainer.Resolve<CreateNewDocumentOnWebPushActionStrategy>().Initialize(ItemFullPath, parentContainerSyncItem,
				ndSyncStorage);
		}

		private bool CheckIfFileIsEmpty()
		{
			// A file counts as empty only when its size is exactly 0.
			return fileInfoHelper.GetFileSize(ItemFullPath) == 0;
		}

		private SyncItem GetMovedItemSyncInfo(INdSyncStorage ndSyncStorage)
		{
			// Only the first tracked record at the old path is used, and any others are ignored.
			return ndSyncStorage.SyncItems.GetTrackedItemsByPath(ItemOldRelativePath, UserId).FirstOrDefault();
		}

		protected SyncItem GetOldParentContainerSyncItem(INdSyncStorage ndSyncStorage)
		{
			return ndSyncStorage.SyncItems.GetParentContainerSyncItem(ItemOldRelativePath, UserId);
		}

		protected SyncItem GetParentContainerSyncItem(INdSyncStorage ndSyncStorage)
		{
			return ndSyncStorage.SyncItems.GetParentContainerSyncItem(ItemRelativePath, UserId);
		}

		private NdContainer GetParentNdContainer(INdSyncStorage ndSyncStorage)
		{
			// The parent is the directory part of the relative path, so "A\B\c.txt" looks up
			// "A\B".
			string parentFolderPath = Path.GetDirectoryName(ItemRelativePath);

			return ndSyncStorage.NdContainers.GetNdContainerByLocalPath(parentFolderPath, UserId, false, false);
		}
	}
}

/*
 * Picks the push strategy for a local delete event by looking up what the deleted path refers to
 * in the sync storage and branching on its state. GetPushActionStrategy first resolves the
 * NdContainer and then the SyncItem, because the sync item lookup reads ItemNdContainer. It then
 * hands off to a container branch or a document branch. Each branch logs its cause and returns
 * either an EmptyPushActionStrategy with a skip reason or a strategy resolved from the Unity
 * container and initialized with the entity and storage. ItemNdContainer, ItemSyncInfo and
 * IsItemFile stay set on the instance after the call.
 */
using System;
using System.Linq;
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.DeleteItem;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions
{
    /// <summary>
    /// Contains information and methods to analyze/resolve delete action,
    /// as well as validation/refreshing entity on which actions are performed.
    /// </summary>
    public class DeleteItemPushAction : PushActionBase
    {
        /// <summary>
        /// Resolves the concrete strategy types; every outcome that is not a skip comes from here
        /// and is then initialized with the entity and storage.
        /// </summary>
        private readonly IUnityContainer _unityContainer;
        private readonly IPathHelper _pathHelper;
        /// <summary>
        /// Checks the "EnvId" alternate data stream, which ties a file or folder on disk to an
        /// envelope id.
        /// </summary>
        private readonly IAlternateDataStreamManager _alternateDataStreamManager;
        /// <summary>
        /// Tells whether a name is a Word backup file, which changes how presence on disk is
        /// checked.
        /// </summary>
        private readonly IEnvironmentHelper _environmentHelper;
        /// <summary>
        /// Records the cause of each chosen strategy under
        /// CauseForPushActionResolvedStrategyMessage.
        /// </summary>
        private readonly IActionLogger _actionLogger;

        public DeleteItemPushAction(IUnityContainer unityContainer,
                                    IPathHelper pathHelper, IAlternateDataStreamManager alternateDataStreamManager,
                                    IEnvironmentHelper environmentHelper, IActionLogger actionLogger)
        {
            _unityContainer = unityContainer;
            _pathHelper = pathHelper;
            _alternateDataStreamManager = alternateDataStreamManager;
            _environmentHelper = environmentHelper;
            _actionLogger = actionLogger;
        }

        public override PushActionType Type => PushActionType.Delete;

        public override IPushActionStrategy GetPushActionStrategy(INdSyncStorage ndSyncStorage)
        {
            // The container lookup runs first because GetDeletedItemSyncInfo reads
            // ItemNdContainer. A container flagged IsDeletionRestricted takes priority over any
            // sync item state.
            ItemNdContainer = GetDeletedItemNdContainer(ndSyncStorage);
            if (ItemNdContainer != null && ItemNdContainer.IsDeletionRestricted)
            {
                IsItemFile = false;
                _actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Item is top level container");
                return _unityContainer
                    .Resolve<DeleteСontainerWithRestrictedDeletionPushActionStrategy>()
                    .Initialize(ItemNdContainer, ndSyncStorage);
            }

            //Delete local Item scenario
            ItemSyncInfo = GetDeletedItemSyncInfo(ndSyncStorage);

            // Sync Item exist
            if (ItemSyncInfo != null)
            {
                // A sync item was found, and its IsContainer flag chooses between the container
                // branch and the document branch.
                IsItemFile = !ItemSyncInfo.IsContainer;
                if (!IsItemFile)
                {
                    return GetDeleteContainerPushStrategy(ItemSyncInfo, ItemNdContainer, ndSyncStorage);
                }

                return GetDeleteDocumentPushStrategy(ItemSyncInfo, ndSyncStorage);
            }

            // if sync item is null, then it is ancestor container or unsynced container
            if (ItemNdContainer == null)
            {
                // Neither a container nor a sync item matches the path or envelope id, so the
                // delete is skipped as not found in the database.
                _actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Item Nd сontainer is null");
                return new EmptyPushActionStrategy(PushActionSkipReason.ItemNotFoundInDatabase);
            }

            // Only an NdContainer without its own sync item remains. If no tracked item under its
            // local path is synchronized, it takes the empty-ancestor strategy; otherwise it takes
            // the strategy for an ancestor with synced children.
            IsItemFile = false;
            if (!ndSyncStorage.SyncItems.GetTrackedChildItemsByPath(ItemNdContainer.ContainerLocalPath, ItemNdContainer.UserId).Any(i => i.IsSynchronized))
            {
                _actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "No child synced items");
                return _unityContainer
                    .Resolve<DeleteEmptyAncestorNdContainerPushActionStrategy>()
                    .Initialize(ItemNdContainer, ndSyncStorage);
            }

            _actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Default resolve");
            return _unityContainer
                .Resolve<DeleteAncestorNdContainerWithChildSyncItemsPushActionStrategy>()
                .Initialize(ItemNdContainer, ndSyncStorage);
        }

        /// <summary>
        /// When the action has no envelope id, the container is found by relative path and user;
        /// otherwise the action info selects it by id.
        /// </summary>
        private NdContainer GetDeletedItemNdContainer(INdSyncStorage ndSyncStorage)
        {
            return string.IsNullOrWhiteSpace(ActionInfo.ItemEnvelopeId)
                ? ndSyncStorage.NdContainers.GetNdContainerByLocalPath(ItemRelativePath, UserId)
                : ndSyncStorage.NdContainers.GetTargetNdContainer(ActionInfo);
        }

        /// <summary>
        /// Gets db sync item to delete. 
        /// </summary>
        /// <returns>Sync item to delete, if it is found; otherwise null.</returns>
        private SyncItem GetDeletedItemSyncInfo(INdSyncStorage ndSyncStorage)
        {
            // A known container yields its own sync item, so the path and envelope lookups below
            // run only when no container was found. Both take the first match, or null.
            if (ItemNdContainer != null)
            {
                return ndSyncStorage.SyncItems.GetNdContainerSyncItem(ItemNdContainer);
            }

            return string.IsNullOrWhiteSpace(ActionInfo.ItemEnvelopeId)
                ? ndSyncStorage.SyncItems.GetTrackedItemsByPath(ItemRelativePath, UserId).FirstOrDefault()
                : ndSyncStorage.SyncItems.GetPushActionTargetItems(ActionInfo).FirstOrDefault();
        }

        private IPushActionStrategy GetDeleteContainerPushStrategy(SyncItem containerSyncItem, NdContainer itemNdContainer, INdSyncStorage ndSyncStorage)
        {
            // Linkage is checked first here, so an unlinked container is skipped even if it is
            // also unsynchronized.
            var isContainerLinked = ndSyncStorage.SyncItems.IsSyncItemLinked(containerSyncItem);
            if (!isContainerLinked)
            {
                _actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Container is not linked");
                return new EmptyPushActionStrategy(PushActionSkipReason.ItemNotLinkedWithServer);
            }

            // A linked but unsynchronized container gets the not-synchronized strategy, which is
            // initialized with the sync item rather than the NdContainer.
            var isContainerSynchronized = containerSyncItem.IsSynchronized;
            if (!isContainerSynchronized)
            {
                _actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Container is not synchronized");
                return _unityContainer
                    .Resolve<DeleteNotSynchronizedContainerPushActionStrategy>()
                    .Initialize(containerSyncItem, ndSyncStorage);
            }

            // If the folder is still on disk with the same envelope id in its EnvId stream, the
            // delete is skipped.
            if (DoesSyncItemExistsOnFileSystem(containerSyncItem))
            {
                _actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Sync item exists on file system");
                return new EmptyPushActionStrategy(PushActionSkipReason.ItemExistsOnFileSystem);
            }

            _actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Default resolve");
            // The default case initializes with the NdContainer passed in from ItemNdContainer,
            // not with the sync item.
            return _unityContainer
                .Resolve<DeleteСontainerRestrictedPushActionStrategy>()
                .Initialize(itemNdContainer, ndSyncStorage);
        }
        
        /// <summary>
        /// Containers and non-backup files count as present only when the full path carries an
        /// EnvId alternate stream equal to the item's envelope id. A Word backup file counts as
        /// present by plain file existence.
        /// </summary>
        private bool DoesSyncItemExistsOnFileSystem(SyncItem syncItem)
        {
            var syncItemFullPath = _pathHelper.GetFileSystemFullPath(syncItem.RelativePath);
            if (syncItem.IsContainer || !_environmentHelper.IsWordBackupFile(syncItem.NdName))
            {
                return _alternateDataStreamManager.DoesItemWithSpecifiedAlternateStreamExist(syncItemFullPath, 
                                                                                             "EnvId", 
                                                                                             syncItem.EnvelopeId);
            }

            return _pathHelper.FileExists(syncItemFullPath);
        }

        private IPushActionStrategy GetDeleteDocumentPushStrategy(SyncItem documentSyncItem, INdSyncStorage ndSyncStorage)
        {
            // This check runs before the IsSynchronized test because these documents are also
            // unsynchronized and would otherwise fall into the not-synchronized branch instead of
            // being restored.
            if (IsUnsyncedDocWithTooLongPath(documentSyncItem))
            {
                _actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Unsynced doc with Too long path");
                return _unityContainer
                    .Resolve<RestoreDocumentPushActionStrategy>()
                    .Initialize(documentSyncItem, ndSyncStorage);
            }

            if (!documentSyncItem.IsSynchronized)
            {
                _actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Is not synchronized");
                return _unityContainer
                    .Resolve<DeleteNotSynchronizedItemPushActionStrategy>()
                    .Initialize(documentSyncItem, ndSyncStorage);
            }
            
            // Unlike the container branch, synchronization is tested before linkage here, so an
            // unsynchronized document is handled whether or not it is linked.
            if (!documentSyncItem.IsLinked)
            {
                _actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Is not linked");
                return new EmptyPushActionStrategy(PushActionSkipReason.ItemNotLinkedWithServer);
            }

            // A linked, synchronized document that is still on disk with its envelope id is
            // skipped rather than deleted on the server side.
            if (DoesSyncItemExistsOnFileSystem(documentSyncItem))
            {
                _actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Sync item exists on file system");
                return new EmptyPushActionStrategy(PushActionSkipReason.ItemExistsOnFileSystem);
            }

            _actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Default resolve");
            return _unityContainer
                .Resolve<DeleteDocumentRestrictedPushActionStrategy>()
                .Initialize(documentSyncItem, ndSyncStorage);
        }

        /// <summary>
        /// True only when both conditions hold: the recorded unsync reason is the path-limit copy
        /// failure, and the item is not synchronized.
        /// </summary>
        private bool IsUnsyncedDocWithTooLongPath(SyncItem documentSyncItem)
        {
            return documentSyncItem.UnsyncReason == UnsyncReasonEntity.UnableToCreateDocumentCopyDueToPathLimit
                    && !documentSyncItem.IsSynchronized;
        }
    }
}

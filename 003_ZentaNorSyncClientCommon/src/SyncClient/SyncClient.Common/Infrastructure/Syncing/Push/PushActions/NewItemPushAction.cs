/*
 * Picks the push strategy for a new local file or folder. It checks the item on disk, finds its
 * parent in the sync storage, and branches on the parent's link and sync state. The parent sync
 * item and parent NdContainer found in GetPushActionStrategy feed back into
 * ParentContainerRelativePath, so ItemRelativePath and ItemFullPath change once they are set;
 * lookups made earlier use the directory of ActionInfo.ItemRelativePath. Documents and containers
 * then take separate branches that check emptiness, file locks and size limits. Each outcome is
 * logged and is either an EmptyPushActionStrategy with a skip reason or a Unity-resolved strategy
 * initialized with the item and storage.
 */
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
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.NewItem;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions
{
    using System;

    /// <summary>
    /// Contains information and methods to analyze/resolve new item event,
    /// as well as validation/refreshing entity on which actions are performed.
    /// </summary>
    public class NewItemPushAction : PushActionBase
    {
        protected IActionLogger ActionLogger { get; private set; }
        protected IUnityContainer UnityContainer { get; private set; }
        /// <summary>
        /// Set during strategy resolution. When not null, its RelativePath and EnvelopeId take
        /// precedence over those of the parent NdContainer.
        /// </summary>
        protected SyncItem ParentContainerSyncItem { get; set; }

        private readonly IPathHelper _pathHelper;
        private readonly IEnvironmentHelper _environmentHelper;
        private readonly IAlternateDataStreamManager _alternateDataStreamManager;
        private readonly IFileInfoHelper _fileInfoHelper;
        /// <summary>
        /// Detects a zero-byte document that is still held open by another process.
        /// </summary>
        private readonly INdSyncFileSystemOperationHelper _ndSyncFileSystemOperationHelper;
        /// <summary>
        /// The parent NdContainer, which supplies the parent path and envelope id when no parent
        /// sync item exists.
        /// </summary>
        private NdContainer _parentNdContainer;

        /// <summary>
        /// Falls back from the sync item path, to the NdContainer local path, to the directory of
        /// the raw action path. Example: for ActionInfo.ItemRelativePath "A\B\doc.txt" with nothing
        /// resolved, this gives "A\B"; once a parent sync item with RelativePath "A\C" is set, it
        /// gives "A\C".
        /// </summary>
        protected virtual string ParentContainerRelativePath => ParentContainerSyncItem?.RelativePath
                                                                    ?? _parentNdContainer?.ContainerLocalPath
                                                                    ?? Path.GetDirectoryName(ActionInfo.ItemRelativePath);
        protected virtual string ItemFullPath => _pathHelper.GetFileSystemFullPath(ItemRelativePath);

        public NewItemPushAction(IUnityContainer unityContainer,
                                IPathHelper pathHelper, IEnvironmentHelper environmentHelper,
                                IAlternateDataStreamManager alternateDataStreamManager,
                                IFileInfoHelper fileInfoHelper, INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
                                IActionLogger actionLogger)
        {
            _pathHelper = pathHelper;
            _environmentHelper = environmentHelper;
            _alternateDataStreamManager = alternateDataStreamManager;
            _fileInfoHelper = fileInfoHelper;
            _ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            ActionLogger = actionLogger;
            UnityContainer = unityContainer;
        }

        #region Implementation of PushActionBase
        
        public override PushActionType Type => PushActionType.Create;

        /// <summary>
        /// Rebuilds the path from the current parent path and the action's file name. In the
        /// example above, it moves from "A\B\doc.txt" to "A\C\doc.txt" once the parent sync item is
        /// set.
        /// </summary>
        public override string ItemRelativePath => Path.Combine(ParentContainerRelativePath, Path.GetFileName(ActionInfo.ItemRelativePath));

        /// <summary>
        /// Prefers the parent sync item's envelope id, then the parent NdContainer's, and is null
        /// when neither has been resolved.
        /// </summary>
        public override string ParentContainerEnvelopeId => ParentContainerSyncItem?.EnvelopeId ?? _parentNdContainer?.EnvelopeId;

        /// <summary>
        /// Only files may be pushed concurrently; this follows IsItemFile as set in
        /// GetPushActionStrategy.
        /// </summary>
        public override bool IsMultiThreadingAllowed => IsItemFile;

        public override IPushActionStrategy GetPushActionStrategy(INdSyncStorage ndSyncStorage)
        {
            // The result is a nullable flag. Null means nothing is found at the path and the item
            // is skipped; otherwise the value becomes IsItemFile.
            var itemIsFile = _pathHelper.IsPathToFile(ItemFullPath);
            if (itemIsFile == null)
            {
                ActionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "File does not exists");
                return new EmptyPushActionStrategy(PushActionSkipReason.ItemNotFoundOnFileSystem);
            }

            IsItemFile = itemIsFile.Value;
            // The already-synced check runs before the parents are resolved, so it works on the
            // path built from the action's own directory.
            if (CheckIfItemIsAlreadySynced(ndSyncStorage))
            {
                ActionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Item Is Already Synced");
                return new EmptyPushActionStrategy(PushActionSkipReason.ItemAlreadySynced);
            }

            // The sync item is resolved first because GetParentNdContainer then finds the
            // NdContainer by that sync item's user and envelope id.
            ParentContainerSyncItem = GetParentContainerSyncItem(ndSyncStorage);
            _parentNdContainer = GetParentNdContainer(ndSyncStorage);

            // No parent sync item: if there is no NdContainer either, the item is skipped. If only
            // an NdContainer exists, the item is created as unsynchronized under it.
            if (ParentContainerSyncItem == null)
            {
                if (_parentNdContainer == null)
                {
                    ActionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Parent container is not found in DB");
                    return new EmptyPushActionStrategy(PushActionSkipReason.ItemNotFoundInDatabase);
                }

                ActionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Parent container is not synced");
                return UnityContainer
                    .Resolve<NewUnsyncItemPushActionStrategy>()
                    .Initialize(ItemRelativePath, _parentNdContainer, !IsItemFile, ndSyncStorage);
            }

            // An unlinked parent causes the new item to be skipped. A linked but unsynchronized
            // parent gets the unsynchronized-item strategy, initialized with the parent sync item
            // instead of an NdContainer.
            if (!ParentContainerSyncItem.IsLinked)
            {
                return new EmptyPushActionStrategy(PushActionSkipReason.ItemNotLinkedWithServer);
            }

            if (!ParentContainerSyncItem.IsSynchronized)
            {
                ActionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Parent container is not synchronized");
                return UnityContainer
                    .Resolve<NewUnsyncItemPushActionStrategy>()
                    .Initialize(ItemRelativePath, ParentContainerSyncItem, !IsItemFile, ndSyncStorage);
            }
            
            // The folder/file split happens only under a linked, synchronized parent.
            if (!IsItemFile)
            {
                return GetPushStrategyForNewContainer(ndSyncStorage);
            }

            return GetPushStrategyForNewDocument(ndSyncStorage);
        }

        #endregion
        #region Protected methods

        /// <summary>
        /// When the action has no parent envelope id, the parent is found from ItemRelativePath and
        /// user, which at this point is still built from the action's own directory.
        /// </summary>
        protected SyncItem GetParentContainerSyncItem(INdSyncStorage ndSyncStorage)
        {
            return string.IsNullOrWhiteSpace(ActionInfo.ParentContainerEnvelopeId)
                ? ndSyncStorage.SyncItems.GetParentContainerSyncItem(ItemRelativePath, UserId)
                : ndSyncStorage.SyncItems.GetPushActionTargetParentContainer(ActionInfo);
        }
        #endregion
        #region Private methods

        /// <summary>
        /// Returns the first tracked item at the item's path for this user, or null.
        /// </summary>
        private SyncItem GetTargetSyncItem(INdSyncStorage ndSyncStorage)
        {
            return ndSyncStorage.SyncItems.GetTrackedItemsByPath(ItemRelativePath, UserId).FirstOrDefault();
        }

        private NdContainer GetParentNdContainer(INdSyncStorage ndSyncStorage)
        {
            if (ParentContainerSyncItem != null)
            {
                return ndSyncStorage.NdContainers.Find(ParentContainerSyncItem.UserId, ParentContainerSyncItem.EnvelopeId);
            }

            // With no parent sync item, the NdContainer is found by the item's directory, or by
            // the action's parent envelope id when one is given.
            if (string.IsNullOrWhiteSpace(ActionInfo.ParentContainerEnvelopeId))
            {
                var localPath = Path.GetDirectoryName(ItemRelativePath);
                return ndSyncStorage.NdContainers.GetNdContainerByLocalPath(localPath, UserId);
            }

            return ndSyncStorage.NdContainers.GetTargetParentNdContainer(ActionInfo);
        }

        /// <summary>
        /// A tracked item counts as synced only if the file or folder on disk carries an EnvId
        /// alternate stream equal to its envelope id. Without a tracked item, a folder whose path
        /// already matches an NdContainer counts as synced, and a file never does.
        /// </summary>
        private bool CheckIfItemIsAlreadySynced(INdSyncStorage ndSyncStorage)
        {
            var syncItem = GetTargetSyncItem(ndSyncStorage);
            return syncItem != null
                ? _alternateDataStreamManager.DoesItemWithSpecifiedAlternateStreamExist(ItemFullPath, 
                                                                                        "EnvId", 
                                                                                        syncItem.EnvelopeId)
                : CheckIfAncestorContainer(ndSyncStorage);
        }

        private bool CheckIfAncestorContainer(INdSyncStorage ndSyncStorage)
        {
            return !IsItemFile && GetTargetNdContainer(ndSyncStorage) != null;
        }

        private NdContainer GetTargetNdContainer(INdSyncStorage ndSyncStorage)
        {
            return ndSyncStorage.NdContainers.GetNdContainerByLocalPath(ItemRelativePath, UserId);
        }

        private IPushActionStrategy GetPushStrategyForNewDocument(INdSyncStorage ndSyncStorage)
        {
            // Zero-byte files are handled before the parent NdContainer and size checks. A file
            // still open by another process gets a strategy initialized with only its full path
            // and user.
            if (CheckIfFileIsEmpty())
            {
                if (_ndSyncFileSystemOperationHelper.FileInUse(ItemFullPath))
                {
                    ActionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Empty file used by process");
                    return UnityContainer
                        .Resolve<NewDocumentFileIsUsedByAnotherProcessPushActionStrategy>()
                        .Initialize(ItemFullPath, UserId);
                }

                ActionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Empty is file");
                return UnityContainer
                    .Resolve<NewDocumentFileIsEmptyPushActionStrategy>()
                    .Initialize(ItemRelativePath, ParentContainerSyncItem, ndSyncStorage);
            }

            // A document needs the parent NdContainer because the size check takes its cabinet id.
            if (_parentNdContainer == null)
            {
                ActionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Parent container is not found in DB");
                return new EmptyPushActionStrategy(PushActionSkipReason.ParentContainerNotFoundInDatabase);
            }

            // Files over the web size limit for that cabinet get their own strategy instead of the
            // create-on-web one.
            if (!_environmentHelper.DoesFileSizeFitInNdWebSizeLimit(ItemFullPath, _parentNdContainer.GetCabinetId()))
            {
                ActionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "File Size Does not Fit In Nd Web Size Limit");
                return UnityContainer
                    .Resolve<NewDocumentExceedsSizeLimitationPushActionStrategy>()
                    .Initialize(ItemRelativePath, ParentContainerSyncItem, ndSyncStorage);
            }

            ActionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Default resolve");
            return UnityContainer
                .Resolve<CreateNewDocumentOnWebPushActionStrategy>()
                .Initialize(ItemFullPath, ParentContainerSyncItem, ndSyncStorage);
        }

        private bool CheckIfFileIsEmpty()
        {
            return _fileInfoHelper.GetFileSize(ItemFullPath) == 0;
        }

        private IPushActionStrategy GetPushStrategyForNewContainer(INdSyncStorage ndSyncStorage)
        {
            // Reloads the parent NdContainer; with ParentContainerSyncItem set, this is the lookup
            // by that item's user and envelope id.
            _parentNdContainer = GetParentNdContainer(ndSyncStorage);
            if (_parentNdContainer == null)
            {
                ActionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Parent container is not found in DB");
                return new EmptyPushActionStrategy(PushActionSkipReason.ParentContainerNotFoundInDatabase);
            }

            ActionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Default resolve");
            // The create strategy receives both the parent sync item and the parent NdContainer.
            return UnityContainer
                .Resolve<CreateNewContainerOnWebPushActionStrategy>()
                .Initialize(ItemFullPath, ParentContainerSyncItem, _parentNdContainer, ndSyncStorage);
        }

        #endregion
    }
}

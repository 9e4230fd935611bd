/*
 * Renames an item on the server by picking a strategy from the item's local state. The new name
 * comes from the action's path when Initialize runs. The old path comes from the found sync record
 * or, failing that, from pathHelper. GetPushActionStrategy tries the sync record first, then a
 * container record, and finally falls back to a strategy for items absent from the database.
 * Container and document renames each pass a chain of ordered checks, and the first failing check
 * picks a dedicated strategy. Web rename is the last step.
 */
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.RenameItem;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies;
using System.IO;
using System.Linq;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions
{
    public class RenameItemPushAction : PushActionBase
    {
        private readonly IUnityContainer unityContainer;

        private readonly IPathHelper pathHelper;

        private readonly IActionLogger actionLogger;

        /// <summary>
        /// Only the last segment of the action's path; set once in Initialize.
        /// </summary>
        private string itemNewName;

        public RenameItemPushAction(IUnityContainer unityContainer, IPathHelper pathHelper, IActionLogger actionLogger)
        {
            this.unityContainer = unityContainer;
            this.pathHelper = pathHelper;
            this.actionLogger = actionLogger;
        }

        /// <summary>
        /// Example: sync record path Docs\Reports\Q1.txt and new name Q2.txt give
        /// Docs\Reports\Q2.txt.
        /// </summary>
        public override string ItemRelativePath => Path.Combine(Path.GetDirectoryName(this.ItemOldRelativePath), this.itemNewName);

        public override PushActionType Type => PushActionType.Rename;

        /// <summary>
        /// Inside this class, this private property is the one that ItemOldRelativePath refers to.
        /// This class never assigns ItemNdContainer, so whenever ItemSyncInfo is null the
        /// pathHelper fallback is used.
        /// </summary>
        private string ItemOldRelativePath => this.ItemSyncInfo?.RelativePath
                   ?? this.ItemNdContainer?.ContainerLocalPath
                   ?? this.pathHelper.GetRenamedItemPreviousPath(this.ActionInfo.ItemRelativePath, this.ItemPreviousName);

        public override PushActionBase Initialize(PushActionInfo pushActionInfo)
        {
            base.Initialize(pushActionInfo);

            // The action's path is taken as the new path, so its file name is the new name.
            this.itemNewName = Path.GetFileName(this.ActionInfo.ItemRelativePath);

            return this;
        }

        public override IPushActionStrategy GetPushActionStrategy(INdSyncStorage ndSyncStorage)
        {
            // Stored before branching, so that ItemOldRelativePath and ItemRelativePath use the
            // record's RelativePath from then on.
            this.ItemSyncInfo = this.GetRenamedItemSyncInfo(ndSyncStorage);
            if (this.ItemSyncInfo != null)
            {
                this.IsItemFile = !this.ItemSyncInfo.IsContainer;

                if (!this.IsItemFile)
                {
                    return this.GetContainerRenamingPushStrategy(this.ItemSyncInfo, ndSyncStorage);
                }

                return this.GetDocumentRenamingPushStrategy(this.ItemSyncInfo, ndSyncStorage);
            }

            // Reached only when no sync record exists; the item may still be known as a container
            // record.
            var ndContainer = this.GetRenamedNdContainer(ndSyncStorage);
            if (ndContainer == null)
            {
                // Marked as a non-file, so consumers of ActionInfo.IsItemFile see it as a
                // container.
                this.IsItemFile = false;
                this.actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Item Nd container is null");
                return this
                    .unityContainer
                    .Resolve<RenameAbsentInDbItemPushActionStrategy>()
                    .Initialize(this.ItemRelativePath);
            }

            this.actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Default resolve");

            // The found container is passed in directly; it is not stored in ItemNdContainer.
            return this
                .unityContainer
                .Resolve<RenameNotSyncedAncestorNdContainerPushActionStrategy>()
                .Initialize(ndContainer, this.itemNewName, ndSyncStorage);
        }

        /// <summary>
        /// Called while ItemSyncInfo is still null, so a path lookup uses the pathHelper-derived
        /// old path.
        /// </summary>
        private SyncItem GetRenamedItemSyncInfo(INdSyncStorage ndSyncStorage)
        {
            if (!string.IsNullOrWhiteSpace(this.ActionInfo.ItemEnvelopeId))
            {
                return ndSyncStorage
                    .SyncItems
                    .GetPushActionTargetItems(this.ActionInfo)
                    .FirstOrDefault();
            }

            return ndSyncStorage
                .SyncItems
                .GetTrackedItemsByPath(this.ItemOldRelativePath, this.UserId)
                .FirstOrDefault();
        }

        private NdContainer GetRenamedNdContainer(INdSyncStorage ndSyncStorage)
        {
            if (!string.IsNullOrWhiteSpace(this.ActionInfo.ItemEnvelopeId))
            {
                return ndSyncStorage.NdContainers
                    .GetTargetNdContainer(this.ActionInfo);
            }

            return ndSyncStorage.NdContainers
                .GetNdContainerByLocalPath(this.ItemOldRelativePath, this.UserId);
        }

        /// <summary>
        /// Check order matters: not synchronized, not linked, too long current name, invalid new
        /// name, then child path length. Only a container that passes all of them reaches a web
        /// rename.
        /// </summary>
        private IPushActionStrategy GetContainerRenamingPushStrategy(SyncItem containerSyncItem, INdSyncStorage ndSyncStorage)
        {
            if (!containerSyncItem.IsSynchronized)
            {
                this.actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Item is not synchronized");
                return this
                    .unityContainer
                    .Resolve<RenameNotSyncedContainerPushActionStrategy>()
                    .Initialize(containerSyncItem, this.itemNewName, ndSyncStorage);
            }

            if (!containerSyncItem.IsLinked)
            {
                this.actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Item is not linked");
                return new EmptyPushActionStrategy(PushActionSkipReason.ItemNotLinkedWithServer);
            }

            if (containerSyncItem.ItemHasTooLongName)
            {
                this.actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Container has too long name");
                return this
                    .unityContainer
                    .Resolve<RenameContainerIsProhibitedPushActionStrategy>()
                    .Initialize(containerSyncItem, this.itemNewName, ndSyncStorage);
            }

            if (!this.IsContainerNewNameValid())
            {
                this.actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Container new name is not valid");
                return this
                    .unityContainer
                    .Resolve<NewContainerNameIsNotValidPushActionStrategy>()
                    .Initialize(containerSyncItem, this.itemNewName, ndSyncStorage);
            }

            // Joins the new name onto the record's LocalPath and expands it to a full path for the
            // length check below.
            var newContainerPathFileSystem = Path.Combine(containerSyncItem.LocalPath, this.itemNewName);
            var newContainerPathFull = this.pathHelper.GetFileSystemFullPath(newContainerPathFileSystem);

            if (!this.pathHelper.DoesChangedFolderFitInFileSystemPathLengthLimits(newContainerPathFull, this.ItemRelativePath, newContainerPathFileSystem, containerSyncItem.UserId, ndSyncStorage))
            {
                this.actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Changed folder does not fit in file system path length limits");
                return this
                    .unityContainer
                    .Resolve<ContainerRenamingCausedTooLongPathForItsChildItemsPushActionStrategy>()
                    .Initialize(containerSyncItem, this.itemNewName, ndSyncStorage);
            }

            this.actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Default resolve");

            // Looked up again only to tell collaboration spaces apart; if it is missing, the
            // ordinary container strategy is used.
            var ndContainer = this.GetRenamedNdContainer(ndSyncStorage);

            if (ndContainer != null && ndContainer.ContainerType == NdSyncContainerType.CollaborationSpace)
            {
                return this.unityContainer
                    .Resolve<RenameCollaborationSpaceOnWebPushActionStrategy>()
                    .Initialize(containerSyncItem, this.itemNewName, ndSyncStorage);
            }

            return this
                .unityContainer
                .Resolve<RenameContainerOnWebPushActionStrategy>()
                .Initialize(containerSyncItem, this.itemNewName, ndSyncStorage);
        }

        /// <summary>
        /// Example: a 100-character name passes and a 101-character name fails.
        /// </summary>
        private bool IsContainerNewNameValid()
        {
            return this.itemNewName.Length <= 100;
        }

        /// <summary>
        /// Same order as for containers, but without the name-length or path-length checks. An
        /// empty envelope id is handled like an unsynchronized document, so it never reaches the
        /// linked check.
        /// </summary>
        private IPushActionStrategy GetDocumentRenamingPushStrategy(SyncItem documentSyncItem, INdSyncStorage ndSyncStorage)
        {
            if (string.IsNullOrEmpty(documentSyncItem.EnvelopeId) || !documentSyncItem.IsSynchronized)
            {
                this.actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Document item is not synced or envelopeId is null");
                return this
                    .unityContainer
                    .Resolve<RenameNotSyncedItemPushActionStrategy>()
                    .Initialize(documentSyncItem, this.itemNewName);
            }

            if (!documentSyncItem.IsLinked)
            {
                this.actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Document item is not linked");
                return new EmptyPushActionStrategy(PushActionSkipReason.ItemNotLinkedWithServer);
            }

            if (documentSyncItem.ItemHasTooLongName)
            {
                this.actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Document has too long name");
                return this
                    .unityContainer
                    .Resolve<RenameDocumentIsProhibitedPushActionStrategy>()
                    .Initialize(documentSyncItem, this.itemNewName);
            }

            this.actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Default resolve");

            // itemNewName is passed twice, in two separate parameter positions of this strategy's
            // Initialize.
            return this
                .unityContainer
                .Resolve<RenameDocumentOnWebPushActionStrategy>()
                .Initialize(documentSyncItem, this.itemNewName, ndSyncStorage, this.itemNewName);
        }
    }
}

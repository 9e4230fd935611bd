/*
 * Chooses the pull action for one change command from the server and resolves it from the Unity
 * container. Document change commands are routed first to a branch that looks in local storage for
 * the target sync item and picks a new-document, update-document or empty action, initialized with
 * the container lock provider. Other commands are matched by their command string, and container,
 * rename, move and delete commands are split further by whether the item is a container, a
 * repository or a document. Helpers that read storage open it in a using block and dispose it
 * before they return.
 */
using System.Linq;
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersLocks;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public class PullActionFactory : IPullActionFactory
    {
        private readonly IUnityContainer unityContainer;
        private readonly IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter;
        /// <summary>
        /// Asked whether a command for a moved item can be ignored; see IgnoreUserAction.
        /// </summary>
        private readonly IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter;

        public PullActionFactory(IUnityContainer unityContainer, IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter, IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter)
        {
            this.unityContainer = unityContainer;
            this.envelopeIdToNdSyncContainerTypeConverter = envelopeIdToNdSyncContainerTypeConverter;
            this.recentlySyncedDocumentsAdapter = recentlySyncedDocumentsAdapter;
        }

        public PullActionBase CreatePullAction(ChangeCommand pullChangeCommand, IContainerLockProvider containerLockProvider)
        {
            // Document commands return early because their initializer also takes the lock
            // provider; the other commands are initialized at the end of this method.
            if (ConstantValues.DocumentChangeCommandTypes.Contains(pullChangeCommand.Command))
            {
                return this.GetPullActionForGetDocumentChangeCommand(pullChangeCommand, containerLockProvider);
            }

            PullActionBase pullAction;
            switch (pullChangeCommand.Command)
            {
                case "CONTAINER":
                    // A repository envelope id gets the repository action; any other container id
                    // gets the plain container action.
                    pullAction = this.envelopeIdToNdSyncContainerTypeConverter.IsRepository(pullChangeCommand.ItemId)
                        ? this.unityContainer.Resolve<NewRepositoryPullAction>()
                        : (PullActionBase)this.unityContainer.Resolve<NewContainerPullAction>();
                    break;
                case "RENAME":
                    pullAction = this.GetRenameItemPullAction(pullChangeCommand);
                    break;
                case "MOVE":
                    pullAction = !pullChangeCommand.IsContainer
                        ? this.unityContainer.Resolve<MoveDocumentPullAction>()
                        : (PullActionBase)this.unityContainer.Resolve<MoveContainerPullAction>();
                    break;
                case "DELETE":
                    pullAction = this.GetDeleteItemPullAction(pullChangeCommand);
                    break;
                case "UNSYNCED":
                    pullAction = this.GetPullActionForUnsyncedCommand(pullChangeCommand);
                    break;
                case "PURGE":
                    pullAction = this.unityContainer.Resolve<PurgeContainerPullAction>();
                    break;
                case "RELINK":
                    pullAction = this.unityContainer.Resolve<RelinkPullAction>();
                    break;
                case "UNLINKED":
                    pullAction = this.unityContainer.Resolve<UnlinkPullAction>();
                    break;
                case "ADD TO SYNC":
                    pullAction = this.unityContainer.Resolve<AddToSyncListPullAction>();
                    break;
                case "REMOVE FROM SYNC":
                    pullAction = this.unityContainer.Resolve<RemoveFromSyncListPullAction>();
                    break;
                default:
                    // A command string not listed here fails, and since the match is ordinal, the
                    // same word in a different letter case fails too.
                    throw new System.NotSupportedException($"NdSync does not support {pullChangeCommand.Command} command.");
            }

            // The rename and delete helpers return actions that are not yet initialized, so they
            // are initialized here along with the directly resolved ones.
            return pullAction.Initialize(pullChangeCommand);
        }

        private PullActionBase GetPullActionForUnsyncedCommand(ChangeCommand getDocumentChangeCommand)
        {
            using (var ndSyncStorage = this.unityContainer.Resolve<INdSyncStorage>())
            {
                // Same ignore rule as for documents: an existing sync item whose moved-item action
                // is to be ignored yields an empty action; otherwise the container is unsynced.
                var ignoreUserAction = this.IgnoreUserAction(ndSyncStorage, getDocumentChangeCommand);
                return ignoreUserAction
                    ? this.unityContainer.Resolve<EmptyItemPullAction>().Initialize(getDocumentChangeCommand)
                    : this.unityContainer.Resolve<UnsyncContainerPullAction>();
            }
        }

        private PullActionBase GetPullActionForGetDocumentChangeCommand(ChangeCommand getDocumentChangeCommand, IContainerLockProvider containerLockProvider)
        {
            using (var ndSyncStorage = this.unityContainer.Resolve<INdSyncStorage>())
            {
                // True only when a target sync item sits in the command's parent container.
                // Example: an item stored under P1 and a command naming P2 give false, as if no
                // item existed.
                var existSyncItem = ndSyncStorage.SyncItems.GetChangeCommandTargetSyncItems(getDocumentChangeCommand)
                    .Any(i => i.ParentContainerEnvelopeId == getDocumentChangeCommand.ParentContainerId);

                // In that example IgnoreUserAction still finds the item under P1, so if the
                // adapter says to ignore the moved item, an empty action is used instead of a
                // new-document action.
                if (!existSyncItem && this.IgnoreUserAction(ndSyncStorage, getDocumentChangeCommand))
                {
                    return this.unityContainer.Resolve<EmptyItemPullAction>().Initialize(getDocumentChangeCommand);
                }

                // A sync item in the same parent means an update; none means a new document.
                var pullAction = !existSyncItem
                    ? this.unityContainer.Resolve<NewDocumentPullAction>()
                    : (GetDocumentPullActionBase)this.unityContainer.Resolve<UpdateDocumentPullAction>();

                // Initialize runs inside the using block while storage is still open; storage is
                // disposed right after.
                return pullAction.Initialize(getDocumentChangeCommand, containerLockProvider);
            }
        }

        private bool IgnoreUserAction(INdSyncStorage ndSyncStorage, ChangeCommand getDocumentChangeCommand)
        {
            // Both lookups run on every call, so the adapter is queried even when no sync item
            // exists; the result is true only when a target sync item exists and the adapter says
            // to ignore the moved item.
            var syncItemAlreadyExists = ndSyncStorage.SyncItems.GetChangeCommandTargetSyncItems(getDocumentChangeCommand).Any();
            var ignoreActionForMovedItem = this.recentlySyncedDocumentsAdapter.IgnoreActionForMovedItem(getDocumentChangeCommand.ItemId);
            return syncItemAlreadyExists && ignoreActionForMovedItem;
        }

        private PullActionBase GetRenameItemPullAction(ChangeCommand renameItemChangeCommand)
        {
            // Documents have one rename action, and containers split into repository and plain
            // container renames by their envelope id.
            if (!renameItemChangeCommand.IsContainer)
            {
                return this.unityContainer.Resolve<RenameDocumentPullAction>();
            }

            return this.envelopeIdToNdSyncContainerTypeConverter.IsRepository(renameItemChangeCommand.ItemId)
                ? this.unityContainer.Resolve<RenameRepositoryPullAction>()
                : (PullActionBase)this.unityContainer.Resolve<RenameContainerPullAction>();
        }

        private PullActionBase GetDeleteItemPullAction(ChangeCommand deleteItemChangeCommand)
        {
            using (var ndSyncStorage = this.unityContainer.Resolve<INdSyncStorage>())
            {
                var syncItemToDelete = ndSyncStorage.SyncItems.GetChangeCommandTargetSyncItems(deleteItemChangeCommand).FirstOrDefault();

                // With the null-conditional a missing sync item compares as null rather than
                // false, so only a found document selects the document delete; no sync item or a
                // container item gets the container delete.
                return syncItemToDelete?.IsContainer == false
                    ? this.unityContainer.Resolve<DeleteDocumentPullAction>()
                    : (PullActionBase)this.unityContainer.Resolve<DeleteContainerPullAction>();
            }
        }
    }
}

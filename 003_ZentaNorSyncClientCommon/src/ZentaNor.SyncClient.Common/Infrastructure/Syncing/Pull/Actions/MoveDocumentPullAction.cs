/*
 * Applies a pulled move of a document. It finds the synced item for the command under the
 * command's parent container, and skips the action if there is none or the item already sits in
 * the destination. It then looks up the destination among the user's synchronized containers. The
 * file is moved on disk to a free name in the destination folder. After that, the sync item's
 * name, path, parent, modification source and timestamp are updated, any long-path record is
 * removed and the recently-synced adapter is told of the move.
 */
using System;
using System.IO;
using System.Linq;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public class MoveDocumentPullAction : DocumentPullActionBase
    {
        private readonly IPathHelper pathHelper;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
        private readonly IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter;

        public MoveDocumentPullAction(
            IUnityContainer unityContainer,
            IActionLogger actionLogger,
            IExceptionLogger exceptionLogger,
            IPathHelper pathHelper,
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter) :
            base(unityContainer, actionLogger, exceptionLogger)
        {
            this.pathHelper = pathHelper;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.recentlySyncedDocumentsAdapter = recentlySyncedDocumentsAdapter;
        }

        public override PullActionType Type => PullActionType.Move;

        protected override void ExecutePullAction(INdSyncStorage ndSyncStorage)
        {
            // Here ParentContainerId identifies the item's current parent, while
            // MoveDestinationContainerId below names where the item goes.
            var documentToMoveSyncItem = ndSyncStorage.SyncItems
                                                      .GetChangeCommandTargetSyncItems(ChangeCommand)
                                                      .FirstOrDefault(syncItem => syncItem.ParentContainerEnvelopeId == ChangeCommand.ParentContainerId);

            if (this.CheckIfActionShouldBeSkipped(documentToMoveSyncItem))
            {
                return;
            }

            // Only the containers of the moved item's user are searched, so a container id that
            // belongs to another user is not matched.
            var destinationFolderSyncItem = ndSyncStorage.SyncItems
                                                         .GetSynchronizedContainers(documentToMoveSyncItem.UserId)
                                                         .FirstOrDefault(containerSyncItem => containerSyncItem.EnvelopeId == ChangeCommand.MoveDestinationContainerId);
            if (destinationFolderSyncItem == null)
            {
                SkipReason = PullActionSkipReason.DestinationContainerNotFoundInDatabase;
                return;
            }

            var sourcePath = this.pathHelper.GetFileSystemFullPath(documentToMoveSyncItem.RelativePath);
            var destinationFolderFullPath = this.pathHelper.GetFileSystemFullPath(destinationFolderSyncItem.RelativePath);

            // Returns a full path, not a name. If the file name is already taken in the
            // destination, a free one is chosen, so the local name can change.
            var uniqueDestinationName = ndSyncFileSystemOperationHelper.GetUniqueFullPathToFile(destinationFolderFullPath, documentToMoveSyncItem.LocalName);
            ndSyncFileSystemOperationHelper.MoveItem(sourcePath, uniqueDestinationName, true, true);

            // Takes just the file name from the full destination path chosen above: for example,
            // C:\Sync\Docs\Plan.txt gives Plan.txt.
            documentToMoveSyncItem.LocalName = Path.GetFileName(uniqueDestinationName);
            documentToMoveSyncItem.LocalPath = destinationFolderSyncItem.RelativePath;
            documentToMoveSyncItem.ParentContainerEnvelopeId = ChangeCommand.MoveDestinationContainerId;
            documentToMoveSyncItem.ModificationSource = ModificationSourceEntity.PullSync;
            documentToMoveSyncItem.LastUpdatedDateUtc = DateTime.UtcNow;

            ndSyncStorage.NotSyncedItems.DeleteLongPathItem(ChangeCommand.ItemId, ChangeCommand.UserId);

            recentlySyncedDocumentsAdapter.MoveDocument(documentToMoveSyncItem);
        }
        
        /// <summary>
        /// Only the first matching condition sets the skip reason. The same-container check
        /// compares against the move destination, not the command's parent.
        /// </summary>
        private bool CheckIfActionShouldBeSkipped(SyncItem documentToMoveSyncItem)
        {
            if (documentToMoveSyncItem == null)
            {
                this.SkipReason = PullActionSkipReason.ItemNotFoundInDatabase;
            }
            else if (documentToMoveSyncItem.ParentContainerEnvelopeId == ChangeCommand.MoveDestinationContainerId)
            {
                // Pull action is not relevant for the synced content
                SkipReason = PullActionSkipReason.MoveActionToTheSameContainer;
            }

            return this.IsSkipped;
        }

    }
}

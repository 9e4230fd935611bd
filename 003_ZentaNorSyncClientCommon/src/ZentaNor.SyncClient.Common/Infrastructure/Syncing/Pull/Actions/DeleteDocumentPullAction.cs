/*
 * Applies a pulled delete of a document. It finds the user's synchronized item with the command's
 * envelope id whose parent container matches the command's parent, and skips the action when none
 * matches. Otherwise the remover deletes the document, and storage changes are saved even if
 * deletion throws.
 */
using System.Linq;
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public class DeleteDocumentPullAction : DocumentPullActionBase
    {
        private readonly ISyncItemRemover syncItemRemover;

        public DeleteDocumentPullAction(
            IUnityContainer unityContainer,
            IActionLogger actionLogger,
            IExceptionLogger exceptionLogger,
            ISyncItemRemover syncItemRemover) :
            base(unityContainer, actionLogger, exceptionLogger)
        {
            this.syncItemRemover = syncItemRemover;
        }

        public override PullActionType Type => PullActionType.Delete;

        protected override void ExecutePullAction(INdSyncStorage ndSyncStorage)
        {
            // The same envelope id can appear more than once in the user's synchronized items, so
            // the parent filter picks the copy under the command's parent; FirstOrDefault yields
            // null when none fits.
            var syncItemToDelete = ndSyncStorage.SyncItems
                                                .GetSynchronizedItemsByEnvelopeId(ChangeCommand.ItemId, ChangeCommand.UserId)
                                                .FirstOrDefault(syncItem => syncItem.ParentContainerEnvelopeId == ChangeCommand.ParentContainerId);

            if (syncItemToDelete == null)
            {
                // Pull action is not relevant for the synced content
                SkipReason = PullActionSkipReason.ItemNotFoundInDatabase;
                return;
            }

            try
            {
                // The name is set before deletion, so it stays on the command even if the remover
                // throws.
                ChangeCommand.Name = syncItemToDelete.LocalName;
                syncItemRemover.DeleteSynchronizedDocument(syncItemToDelete, ndSyncStorage, true);
            }
            finally
            {
                ndSyncStorage.SaveChanges();
            }
        }
    }
}

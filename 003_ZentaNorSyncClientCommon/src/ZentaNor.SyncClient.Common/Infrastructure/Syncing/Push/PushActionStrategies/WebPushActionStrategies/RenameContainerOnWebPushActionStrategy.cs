/*
 * Renames a synced folder on the server and then updates the local records for the folder and its
 * children. Shared state such as ContainerSyncItem, the new names and RenamePermanently lives in
 * the base strategy. ExecuteContainerPushActionOnWeb first normalizes the requested name. It may
 * then refuse the rename after comparing the stored name with the server's current name. Otherwise
 * it sends the rename request. HandleSuccessfulResult copies the outcome into the container item,
 * rewrites the child paths and the container records, and flags the overlay for an update.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies
{
    public class RenameContainerOnWebPushActionStrategy : RenameContainerOnWebPushActionBaseStrategy<NdDocumentStat>
    {
        private readonly INdSyncClient ndSyncClient;
        private readonly IActionLogger actionLogger;

        public RenameContainerOnWebPushActionStrategy(INdSyncClient ndSyncClient, 
            ISyncItemRestorer syncItemRestorer,
            INotificationProvider notificationProvider,
            IActionLogger actionLogger) : base(ndSyncClient, syncItemRestorer, notificationProvider, actionLogger)
        {
            this.ndSyncClient = ndSyncClient;
            this.actionLogger = actionLogger;
        }

        public override OperationResult<NdDocumentStat> ExecuteContainerPushActionOnWeb(CancellationToken token = default(CancellationToken))
        {
            // The name is captured before normalization. The rename request at the end of the
            // method sends this captured value, while the normalized name is stored in the shared
            // state.
            var newLocalContainerName = NdNewContainerName;
            var ndValidName = LongPathHelper.GetValidItemName(NdNewContainerName, false);

            // When normalization changes the name, both new-name properties take the valid form
            // and ItemHasTooLongName is cleared.
            if (NdNewContainerName != ndValidName)
            {
                NdNewContainerName = ndValidName;
                NewContainerName = ndValidName;
                ItemHasTooLongName = false;
            }

            var folderInfo = ndSyncClient.CallRestSafely(client => client.GetContainerInfo(ContainerSyncItem.EnvelopeId, true));
            // Example: a stored NdName "Plans" (5 chars) and a server name "Plans for next
            // quarter" (22 chars) give 5 < 22. Without RenamePermanently, the method returns
            // TooLongNameRestricted and sends no rename. If NdName is null, the comparison is
            // false and the rename goes ahead.
            if (folderInfo.HasResult && ContainerSyncItem.NdName?.Length < ((FileNameInfo)folderInfo.Result).Name.Length && !RenamePermanently)
            {
                return new OperationResult<NdDocumentStat>(folderInfo, null)
                {
                    Status = OperationStatus.TooLongNameRestricted,
                };
            }

            return ndSyncClient.CallRestSafely(client => client.RenameItem(ContainerSyncItem.EnvelopeId, newLocalContainerName, false));
        }

        public override void HandleSuccessfulResult(OperationResult<NdDocumentStat> renameContainerSuccessfulResult, CancellationToken token = default(CancellationToken))
        {
            actionLogger.Log(ActionTextHelper.RenamingFolderOnServerSucceededFormat, FolderOldRelativePath, NewContainerName);

            // The identifier is replaced with the id returned by the server rename.
            ContainerSyncItem.Identifier = renameContainerSuccessfulResult.Result.Id;
            ContainerSyncItem.LocalName = NewContainerName;
            ContainerSyncItem.NdName = NdNewContainerName;
            ContainerSyncItem.ItemHasTooLongName = ItemHasTooLongName;

            // Child records are rewritten from the old folder path to the container's current
            // relative path, scoped to the container's user.
            NdSyncStorage.SyncItems.UpdateChildLocalPathsAfterChangingParentFolderPath(FolderOldRelativePath, 
                ContainerSyncItem.RelativePath,
                ContainerSyncItem.UserId);
            NdSyncStorage.NdContainers.RenameContainer(FolderOldRelativePath, ContainerSyncItem.RelativePath, NewContainerName, ContainerSyncItem.UserId, ItemHasTooLongName, ItemsTooLongName);
            ShouldItemOverlayIconBeUpdated = true;
        }
    }
}

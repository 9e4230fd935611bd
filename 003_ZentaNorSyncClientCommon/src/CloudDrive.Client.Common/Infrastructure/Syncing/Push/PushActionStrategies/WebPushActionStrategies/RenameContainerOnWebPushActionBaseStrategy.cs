/*
 * Holds the shared flow for renaming a container on the server and mirroring the rename locally.
 * Initialize captures the sync item, its stored container row, the new names and the old relative
 * path. ExecutePushActionOnWeb logs the start and hands the REST call to the subclass through
 * ExecuteContainerPushActionOnWeb. On success the local names, child item paths and container rows
 * are updated; on failure the local folder name is reverted and the user is notified according to
 * the status.
 */
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Properties;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies
{
    /// <summary>
    /// T is the payload type inside the server's OperationResult, chosen by each subclass.
    /// </summary>
    public abstract class RenameContainerOnWebPushActionBaseStrategy<T> : WebPushActionStrategy<OperationResult<T>>
    {
        private readonly INdSyncClient ndSyncClient;
        private readonly ISyncItemRestorer syncItemRestorer;
        private readonly INotificationProvider notificationProvider;
        private readonly IActionLogger actionLogger;

        public RenameContainerOnWebPushActionBaseStrategy(INdSyncClient ndSyncClient, 
            ISyncItemRestorer syncItemRestorer, INotificationProvider notificationProvider, IActionLogger actionLogger)
        {
            this.ndSyncClient = ndSyncClient;
            this.syncItemRestorer = syncItemRestorer;
            this.notificationProvider = notificationProvider;
            this.actionLogger = actionLogger;
        }

        /// <summary>
        /// Subclasses can set these three, while only Initialize assigns the properties below.
        /// </summary>
        protected string NewContainerName { get; set; }
        protected string NdNewContainerName { get; set; }
        protected bool ItemHasTooLongName { get; set; }

        protected SyncItem ContainerSyncItem { get; private set; }
        protected NdContainer NdContainer { get; private set; }
        protected string FolderOldRelativePath { get; private set; }
        protected INdSyncStorage NdSyncStorage { get; private set; }
        protected string ItemsTooLongName { get; private set; }
        protected bool RenamePermanently { get; private set; }

        /// <summary>
        /// Must run before the other methods. NdNewContainerName starts as the new name and is
        /// replaced by itemsTooLongName only when itemHasTooLongName is true. In that case a
        /// successful rename stores the long name as LocalName and the substitute as NdName.
        /// </summary>
        public RenameContainerOnWebPushActionBaseStrategy<T> Initialize(
            SyncItem containerSyncItem,
            string newContainerName,
            INdSyncStorage ndSyncStorage,
            bool itemHasTooLongName = false,
            string itemsTooLongName = "",
            bool renamePermanently = false)
        {
            ItemHasTooLongName = itemHasTooLongName;
            ItemsTooLongName = itemsTooLongName;
            ContainerSyncItem = containerSyncItem;
            NdContainer = ndSyncStorage.NdContainers.GetNdContainerForSyncItem(containerSyncItem);
            NewContainerName = newContainerName;
            NdSyncStorage = ndSyncStorage;
            // The old path is captured here, before any renaming, because the success handler
            // needs it to rewrite the paths under the folder.
            FolderOldRelativePath = containerSyncItem.RelativePath;
            NdNewContainerName = newContainerName;
            RenamePermanently = renamePermanently;

            if (itemHasTooLongName)
                NdNewContainerName = itemsTooLongName;

            return this;
        }

        public override OperationResult<T> ExecutePushActionOnWeb(CancellationToken token = default(CancellationToken))
        {
            actionLogger.Log(ActionTextHelper.RenamingFolderOnServerStartedFormat, FolderOldRelativePath, NewContainerName);

            return ExecuteContainerPushActionOnWeb(token);
        }

        public override void HandleSuccessfulResult(OperationResult<T> renameContainerSuccessfulResult,
            CancellationToken token = default(CancellationToken))
        {
            actionLogger.Log(ActionTextHelper.RenamingFolderOnServerSucceededFormat, FolderOldRelativePath, NewContainerName);

            // The names are set first. The item's RelativePath read below is then passed as the
            // new path, next to the captured old one, for both the child sync items and the
            // container rows.
            ContainerSyncItem.LocalName = NewContainerName;
            ContainerSyncItem.NdName = NdNewContainerName;

            NdSyncStorage.SyncItems.UpdateChildLocalPathsAfterChangingParentFolderPath(
                FolderOldRelativePath, ContainerSyncItem.RelativePath, ContainerSyncItem.UserId);

            NdSyncStorage.NdContainers.RenameContainer(FolderOldRelativePath, ContainerSyncItem.RelativePath,
                NewContainerName, ContainerSyncItem.UserId);

            // Tells the base strategy that this item's overlay icon should be refreshed.
            ShouldItemOverlayIconBeUpdated = true;
        }

        public override void HandleNotSuccessfulResult(OperationResult<T> notSuccessfulResult,
            CancellationToken token = default(CancellationToken))
        {
            actionLogger.Log(ActionTextHelper.RenamingFolderOnServerFailedFormat, FolderOldRelativePath, NewContainerName);

            // The folder name is reverted before the message is built, so messageHeader is read
            // only after this call.
            syncItemRestorer.RevertFolderName(ContainerSyncItem, NewContainerName, NdSyncStorage);

            var messageHeader = ContainerSyncItem.LocalName;

            switch (notSuccessfulResult.Status)
            {
                case OperationStatus.FailedToHaveRight:
                    notificationProvider.ShowWarningBalloonMessageForItem(messageHeader, Resources.DoNotHaveRightMessage);
                    break;
                case OperationStatus.ItemNameTooLongRestricted:
                    notificationProvider.ShowWarningBalloonMessageForItem(ContainerSyncItem.LocalName, 
                        string.Format(Resources.RenameDocumentTooLongNameRestrictedMessageFormat));
                    break;
                default:
                    notificationProvider.ShowErrorBalloonMessageForItem(messageHeader,
                        string.Format(Resources.RenameFolderOnServerFailedMessageFormat, ContainerSyncItem.RelativePath));
                    break;
            }
        }

        /// <summary>
        /// Subclasses implement this to make the actual server call; by the time it runs, the base
        /// has already logged the start.
        /// </summary>
        public abstract OperationResult<T> ExecuteContainerPushActionOnWeb(CancellationToken token = default(CancellationToken));
    }
}

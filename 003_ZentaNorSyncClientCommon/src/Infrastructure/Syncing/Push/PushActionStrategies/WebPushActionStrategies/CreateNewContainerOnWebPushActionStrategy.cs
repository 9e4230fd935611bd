/*
 * Pushes a locally created folder to the server and then records it locally as a synchronized
 * container. Initialize must be called before ExecutePushActionOnWeb, and all per-folder state
 * sits in instance fields, so one instance handles one folder. ExecutePushActionOnWeb first tags
 * the folder with a temporary alternate-stream GUID, then calls CreateFolder through
 * CallRestSafely, then finds the folder again by that tag. The success handler writes the server
 * envelope onto the folder, saves a synchronized SyncItem and an NdContainer, registers the
 * container for synchronization and enqueues push actions for the folder's top-level entries. The
 * failure handler notifies the user according to the status and saves a not-synchronized SyncItem
 * instead, except on ObjectUpdated, where it returns early.
 */
using System.IO;
using System.Linq;
using System.Threading;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Properties;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies
{
    /// <summary>
    /// The result type carries the server's NdDocumentInformation, which gives the handlers the new
    /// folder's envelope, id, name and SyncMod.
    /// </summary>
    public class CreateNewContainerOnWebPushActionStrategy : CreateNewItemOnWebPushActionStrategy<OperationResult<NdDocumentInformation>>
    {
        private readonly IPathHelper pathHelper;
        private readonly INdSyncClient ndSyncClient;
        private readonly INotificationProvider notificationProvider;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly IPushSynchronizer pushSynchronizer;
        private readonly IContainersToSynchronizeManager containersToSynchronizeManager;
        private readonly IActionLogger actionLogger;
        /// <summary>
        /// Set by Initialize and replaced after the REST call with the folder's actual location, so
        /// both handlers work on the path where the folder is now.
        /// </summary>
        private string folderFullPath;
        /// <summary>
        /// Taken once from the path passed to Initialize and not updated when the folder is found
        /// again; it becomes the local name of both the SyncItem and the NdContainer.
        /// </summary>
        private string folderName;
        /// <summary>
        /// A non-empty value marks the folder as the target of a move, which makes the success
        /// handler enqueue Move actions for its entries instead of Create actions.
        /// </summary>
        private string itemOldRelativePath;
        private SyncItem parentContainerSyncItem;
        private NdContainer parentNdContainer;
        private INdSyncStorage ndSyncStorage;
        /// <summary>
        /// GUID written into the temporary stream; both re-locating the folder and deleting the
        /// stream need it.
        /// </summary>
        private string tempAlternateStreamValue;
        /// <summary>
        /// Stays null until one of the result handlers has run.
        /// </summary>
        private SyncItem createdContainerSyncItem;

        public CreateNewContainerOnWebPushActionStrategy(IAlternateDataStreamManager alternateDataStreamManager, IFileInfoHelper fileInfoHelper,
            IPathHelper pathHelper, INdSyncClient ndSyncClient, INotificationProvider notificationProvider, IEnvironmentHelper environmentHelper,
            IPushSynchronizer pushSynchronizer, IContainersToSynchronizeManager containersToSynchronizeManager, IActionLogger actionLogger)
            : base(alternateDataStreamManager, fileInfoHelper)
        {
            this.pathHelper = pathHelper;
            this.ndSyncClient = ndSyncClient;
            this.notificationProvider = notificationProvider;
            this.environmentHelper = environmentHelper;
            this.pushSynchronizer = pushSynchronizer;
            this.containersToSynchronizeManager = containersToSynchronizeManager;
            this.actionLogger = actionLogger;
        }

        /// <summary>
        /// Returns null if neither handler has run; otherwise it holds the synchronized item on
        /// success or the not-synchronized item on failure.
        /// </summary>
        public override SyncItem CreatedSyncItem
        {
            get
            {
                return createdContainerSyncItem;
            }
        }

        #region Initialization

        /// <summary>
        /// Returns the same instance so the call can be chained with execution. Example:
        /// "C:\Sync\Docs\Reports" gives the folder name "Reports".
        /// </summary>
        public CreateNewContainerOnWebPushActionStrategy Initialize(string folderFullPath, SyncItem parentContainerSyncItem, NdContainer parentNdContainer,
            INdSyncStorage ndSyncStorage, string itemOldRelativePath = null)
        {
            this.folderFullPath = folderFullPath;
            this.folderName = Path.GetFileName(folderFullPath);
            this.parentContainerSyncItem = parentContainerSyncItem;
            this.parentNdContainer = parentNdContainer;
            this.ndSyncStorage = ndSyncStorage;
            this.itemOldRelativePath = itemOldRelativePath;

            return this;
        }

        #endregion Initialization

        #region WebPushActionStrategy implementation

        public override OperationResult<NdDocumentInformation> ExecutePushActionOnWeb(CancellationToken token = default(CancellationToken))
        {
            // The tag has to be written before the server call, because it is the only way to find
            // the folder again if it was renamed within its parent directory during the call.
            tempAlternateStreamValue = CreateTemporaryAlternateStream(folderFullPath);

            actionLogger.Log(ActionTextHelper.CreatingFolderOnServerStartedFormat, folderName);

            // The parent on the server is identified by the envelope id of the parent container's
            // SyncItem.
            var createFolderResult = ndSyncClient.CallRestSafely(client => client.CreateFolder(folderName, parentContainerSyncItem.EnvelopeId, string.Empty));

            // retrieve the folder path again as the client might have moved it
            folderFullPath = GetItemActualFullPath(folderFullPath, tempAlternateStreamValue);

            return createFolderResult;
        }

        public override void HandleSuccessfulResult(OperationResult<NdDocumentInformation> folderCreationSuccessfulResult, CancellationToken token = default(CancellationToken))
        {
            actionLogger.Log(ActionTextHelper.CreatingFolderOnServerSucceededFormat, folderFullPath);
            // Passes the result only when HasResult is set, and null otherwise.
            actionLogger.Log(ActionTextHelper.UploadingFolderOnServerSucceededFormat, folderCreationSuccessfulResult.HasResult ? folderCreationSuccessfulResult.Result : null, folderFullPath);

            var folderInformation = folderCreationSuccessfulResult.Result;
            // Writes the envelope exactly as the server returned it, while SaveSyncrhonizedItem
            // stores the trimmed form on the SyncItem.
            StoreItemIdOnFileSystem(folderFullPath, folderInformation.DocInfo.Envelope);

            // The item must be saved before it is registered, because AddContainerToSynchronize
            // receives the created SyncItem.
            createdContainerSyncItem = SaveSyncrhonizedItem(folderInformation, folderFullPath, parentContainerSyncItem, ndSyncStorage, true);
            containersToSynchronizeManager.AddContainerToSynchronize(createdContainerSyncItem);

            // SaveSyncrhonizedItem named the item after the current path; this resets both names
            // to the name captured in Initialize.
            createdContainerSyncItem.LocalName = createdContainerSyncItem.NdName = folderName;

            SaveFolderNdContainer(folderInformation);

            // The tag is removed only after every other step, and DeleteTemporaryAlternateStream
            // resolves the path once more before deleting it.
            DeleteTemporaryAlternateStream(folderFullPath, tempAlternateStreamValue);

            // Only the folder's top-level entries are enqueued. Each entry gets a Move action when
            // the folder was moved here, and a Create action otherwise.
            if (!string.IsNullOrEmpty(itemOldRelativePath))
            {
                var pushActionInfos = environmentHelper.EnumerateFileSystemEntries(folderFullPath, SearchOption.TopDirectoryOnly).Select(GetMovingPushActionInfo);
                pushSynchronizer.Enqueue(pushActionInfos);
            }
            else
            {
                var pushActionInfos = environmentHelper.EnumerateFileSystemEntries(folderFullPath, SearchOption.TopDirectoryOnly).Select(GetCreationPushActionInfo);
                pushSynchronizer.Enqueue(pushActionInfos);
            }
        }

        #endregion

        /// <summary>
        /// Builds the container from the parent's paths. Example: a parent with ContainerNdPath
        /// "Root\A", a server name "B (1)" and a local name "B" gives ContainerNdPath "Root\A\B
        /// (1)" and a local path ending in "\B".
        /// </summary>
        private void SaveFolderNdContainer(NdDocumentInformation ndFolderInformation)
        {
            var ndFolderName = ndFolderInformation.DocInfo.Name;
            var containerNdPath = Path.Combine(parentNdContainer.ContainerNdPath, ndFolderName);
            var containerLocalPath = Path.Combine(parentNdContainer.ContainerLocalPath, folderName);

            var ndContainer = new NdContainer
            {
                UserId = parentNdContainer.UserId,
                EnvelopeId = ndFolderInformation.DocInfo.Envelope,
                Identifier = ndFolderInformation.DocInfo.Id,
                NdName = ndFolderName,
                LocalName = folderName,
                ContainerNdPath = containerNdPath,
                ContainerLocalPath = containerLocalPath,
                ContainerType = NdSyncContainerType.Folder,
                ParentContainer = parentNdContainer,
                IsLinked = true
            };

            ndSyncStorage.NdContainers.Add(ndContainer);
        }

        private PushActionInfo GetMovingPushActionInfo(string itemFullPath)
        {
            // Builds each child's previous location under the folder's old relative path. Example:
            // old path "Old\Proj" and entry "C:\Sync\New\Proj\a.txt" give "Old\Proj\a.txt".
            var itemOldPath = itemOldRelativePath + "\\" + Path.GetFileName(itemFullPath);

            var moveActionInfo = new PushActionInfo(PushActionType.Move, pathHelper.GetRootDocPath(itemFullPath), createdContainerSyncItem.UserId, itemOldRelativePath: itemOldPath)
            {
                IsItemFile = pathHelper.IsPathToFile(itemFullPath) == true
            };

            return moveActionInfo;
        }

        private PushActionInfo GetCreationPushActionInfo(string itemFullPath)
        {
            var creationActionInfo = new PushActionInfo(PushActionType.Create, pathHelper.GetRootDocPath(itemFullPath), createdContainerSyncItem.UserId)
            {
                IsItemFile = pathHelper.IsPathToFile(itemFullPath) == true
            };

            return creationActionInfo;
        }

        /// <summary>
        /// Logs the failure first, then chooses the user notification from the result status.
        /// </summary>
        public override void HandleNotSuccessfulResult(OperationResult<NdDocumentInformation> notSuccessfulResult, CancellationToken token = default(CancellationToken))
        {
            actionLogger.Log(ActionTextHelper.CreatingFolderOnServerFailedFormat, folderFullPath);

            // ObjectUpdated returns here, before any local item is saved, the envelope stream is
            // written or the temporary stream is removed.
            if (notSuccessfulResult.Status == Rest.Contracts.Enums.OperationStatus.ObjectUpdated)
            {
                // conflict case - don't need to show a notification
                return;
            }
            else if (notSuccessfulResult.Status == Rest.Contracts.Enums.OperationStatus.DoNotHaveRight)
            {
                notificationProvider.ShowWarningBalloonMessageForItem(folderName, Resources.DoNotHaveRightAndNotSyncMessage);
            }
            else
            {
                notificationProvider.ShowErrorBalloonMessageForItem(folderName, string.Format(Resources.CreateFolderOnServerFailedMessageFormat, pathHelper.GetRootDocPath(folderFullPath)));
            }

            // Saves a not-synchronized item and writes that item's EnvelopeId onto the folder, so
            // the folder is still tracked locally.
            createdContainerSyncItem = SaveLocalNotSyncedItem(folderFullPath, parentContainerSyncItem, ndSyncStorage, true);
            StoreItemIdOnFileSystem(folderFullPath, createdContainerSyncItem.EnvelopeId);

            DeleteTemporaryAlternateStream(folderFullPath, tempAlternateStreamValue);
        }
    }
}

/*
 * Handles a pull-sync create command for a folder-like container. It first runs a delete operation
 * for the item through the adapter. It then looks up the parent container record for the same user
 * and marks the action skipped if that record is missing. When the parent has no child with the
 * command's item id, it creates a uniquely named folder on disk and adds a new NdContainer record
 * linked to the parent. For a synchronized item that has no matching sync item yet, it adds a
 * SyncItem and queues it with the containers-to-synchronize manager. Finally it removes any
 * long-path not-synced entry for the item. None of this work is saved here.
 */
using System.Data.Entity;
using System.IO;
using System.Linq;
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.Client.Common.Contracts.Interfaces;
using IFileInfoHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IFileInfoHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public class NewContainerPullAction : ContainerPullActionBase
    {
        /// <summary>
        /// Cabinet local names longer than this are cut to their first 20 characters and run
        /// through GetFileSystemName again. For example, a 25-character cabinet name keeps
        /// characters 0 to 19.
        /// </summary>
        private const int CabinetNameMaxLength = 20;

        private readonly IPathHelper pathHelper;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
        private readonly IContainersToSynchronizeManager containersToSynchronizeManager;
        private readonly ISyncContainerOperationsAdapter syncContainerOperationsAdapter;
        private readonly IFileInfoHelper fileInfoHelper;

        public NewContainerPullAction(
            IUnityContainer unityContainer, 
            IActionLogger actionLogger,
            IExceptionLogger exceptionLogger,
            IPathHelper pathHelper,
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter,
            IContainersToSynchronizeManager containersToSynchronizeManager,
            ISyncContainerOperationsAdapter syncContainerOperationsAdapter,
            IFileInfoHelper fileInfoHelper) 
            : base(
                  unityContainer, 
                  actionLogger, 
                  exceptionLogger, 
                  envelopeIdToNdSyncContainerTypeConverter)
        {
            this.pathHelper = pathHelper;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.containersToSynchronizeManager = containersToSynchronizeManager;
            this.syncContainerOperationsAdapter = syncContainerOperationsAdapter;
            this.fileInfoHelper = fileInfoHelper;
        }

        public override PullActionType Type => PullActionType.Create;

        protected override void ExecutePullAction(INdSyncStorage ndSyncStorage)
        {
            // Runs before any lookup, so it has already happened even when the action is then
            // skipped because the parent is missing.
            syncContainerOperationsAdapter.DeleteContainerOperation(ChangeCommand.ItemId, ChangeCommand.UserId, true);
            


            // The parent must match on both envelope id and user id. Include loads ChildContainers
            // in the same query, so the child check below works on loaded data.
            var parentNdContainerInfo = ndSyncStorage.NdContainers
                .Include(ndContainer => ndContainer.ChildContainers)
                .FirstOrDefault(ndContainer => ndContainer.EnvelopeId == ChangeCommand.ParentContainerId
                    && ndContainer.UserId == ChangeCommand.UserId);

            if (parentNdContainerInfo == null)
            {
                // Only the skip reason is set. No folder or record is created for an unknown
                // parent.
                SkipReason = PullActionSkipReason.ParentContainerNotFoundInDatabase;
                return;
            }

            // A null ChildContainers collection counts as having no child. When a child with this
            // item id already exists, no disk folder is made and the existing record is reused by
            // the steps below.
            var newNdContainerFolderInfo = parentNdContainerInfo
                .ChildContainers?
                .FirstOrDefault(ndContainer => ndContainer.EnvelopeId == ChangeCommand.ItemId);

            if (newNdContainerFolderInfo == null)
            {
                // Creates the folder on disk before the record is added to storage.
                newNdContainerFolderInfo = CreateNewNdContainerFolder(ChangeCommand, parentNdContainerInfo);

                ndSyncStorage.NdContainers.Add(newNdContainerFolderInfo);
            }

            if (ChangeCommand.IsItemSynchronized)
            {
                // True when GetChangeCommandTargetSyncItems finds any sync item for this command.
                // In that case no second SyncItem is added.
                var targetItemIsContainer = ndSyncStorage.SyncItems
                                                .GetChangeCommandTargetSyncItems(ChangeCommand)
                                                .Any();
                if (!targetItemIsContainer)
                {
                    // Overwrites the Identifier with the command's value before it is copied into
                    // the SyncItem. This matters when the container record already existed.
                    newNdContainerFolderInfo.Identifier = ChangeCommand.ItemIdentifier;

                    var newSynchronizedFolderSyncItem = SaveInfoAboutSynchronizedFolder(newNdContainerFolderInfo, parentNdContainerInfo.EnvelopeId, ndSyncStorage);
                    containersToSynchronizeManager.AddContainerToSynchronize(newSynchronizedFolderSyncItem);
                }
            }

            // Runs on every path that is not skipped, including when the container record already
            // existed.
            ndSyncStorage.NotSyncedItems.DeleteLongPathItem(ChangeCommand.ItemId, ChangeCommand.UserId);
        }

        /// <summary>
        /// The unique-name helper returns a full file-system path, and only its last segment is
        /// kept. For example, if the created folder is the full path ending in Reports2 under a
        /// parent whose ContainerLocalPath is A\B, then LocalName becomes Reports2 and
        /// ContainerLocalPath becomes A\B\Reports2.
        /// </summary>
        private NdContainer CreateNewNdContainerFolder(
            ChangeCommand containerChangeCommand,
            NdContainer parentNdContainer)
        {
            var newNdContainerFolderInfo = PopulateNdContainerFromChangeCommand(
                containerChangeCommand, 
                parentNdContainer);
            var folderNameWithoutIteratorModifier = CreateFolderWithUniqueName(
                newNdContainerFolderInfo,
                parentNdContainer);
            var folderSystemNameWithoutIteratorModifier = Path.GetFileName(folderNameWithoutIteratorModifier);

            newNdContainerFolderInfo.LocalName = folderSystemNameWithoutIteratorModifier;
            newNdContainerFolderInfo.ContainerLocalPath = Path.Combine(
                parentNdContainer.ContainerLocalPath, 
                folderSystemNameWithoutIteratorModifier);

            return newNdContainerFolderInfo;
        }

        /// <summary>
        /// A Folder placed under a Cabinet is stored as CabinetFolder, and other types are kept as
        /// they are. ContainerNdPath joins the parent's NdPath with the name. For example, Repo\Cab
        /// plus Docs gives Repo\Cab\Docs. Without a parent it falls back to the command's Path or
        /// an empty string. The only shown caller always passes a non-null parent.
        /// </summary>
        private NdContainer PopulateNdContainerFromChangeCommand(ChangeCommand containerChangeCommand, NdContainer parentNdContainer)
        {
            var containerType = ContainerType;
            if (containerType == NdSyncContainerType.Folder && parentNdContainer?.ContainerType == NdSyncContainerType.Cabinet)
            {
                containerType = NdSyncContainerType.CabinetFolder;
            }

            return new NdContainer
            {
                UserId = containerChangeCommand.UserId,
                EnvelopeId = containerChangeCommand.ItemId,
                Identifier = containerChangeCommand.ItemIdentifier,
                NdName = containerChangeCommand.Name,
                ContainerNdPath = Path.Combine(parentNdContainer?.ContainerNdPath ?? (containerChangeCommand.Path ?? string.Empty), containerChangeCommand.Name),
                ContainerType = containerType,
                IsLinked = true,
                ParentContainer = parentNdContainer
            };
        }

        private string CreateFolderWithUniqueName(
            NdContainer folderNdContainerInfo,
            NdContainer parentNdContainerInfo)
        {
            var containerLocalPath = parentNdContainerInfo.ContainerLocalPath;
            // Names are checked and built against the parent's full file-system path, not its
            // stored relative path.
            var fileSystemLocalPath = pathHelper.GetFileSystemFullPath(containerLocalPath);
            var name = GetNdContainerInitialLocalName(folderNdContainerInfo, fileSystemLocalPath);

            string fullLocalPath;
            bool folderSuccessfullyCreated;

            // Each pass asks for a unique name from the same base name and then tries to create
            // the folder. The pass repeats until the create call reports success.
            do
            {
                var localName = ndSyncFileSystemOperationHelper.GetUniqueLocalName(fileSystemLocalPath, name, false);
                fullLocalPath = Path.Combine(fileSystemLocalPath, localName);

                folderSuccessfullyCreated = ndSyncFileSystemOperationHelper.CreateNdContainerFolderIfNotExists(fullLocalPath, folderNdContainerInfo, parentNdContainerInfo);
            } while (!folderSuccessfullyCreated);

            return fullLocalPath;
        }

        /// <summary>
        /// A name that is too long is truncated using the Identifier and the record is flagged
        /// ItemHasTooLongName. If a directory with the truncated name already exists,
        /// GetFullPathWithIterator supplies the name instead. The result always goes through
        /// GetFileSystemName, so a truncated name passes through it twice.
        /// </summary>
        private string GetNdContainerInitialLocalName(NdContainer ndContainerInfo, string parentFolderFullLocalPath)
        {
            var name = ndContainerInfo.NdName;

            if (pathHelper.CheckIfItemPathIsTooLongWithSupportedLongPaths(ndContainerInfo.NdName, false))
            {
                var truncatedName = pathHelper.GetTruncatedName(ndContainerInfo.NdName, ndContainerInfo.Identifier, false);

                name = pathHelper.GetFileSystemName(truncatedName, parentFolderFullLocalPath);

                // This flag is set on the record itself and is later copied into the SyncItem.
                ndContainerInfo.ItemHasTooLongName = true;

                var potentialPath = pathHelper.CombinePathAndName(parentFolderFullLocalPath, name);
                if (pathHelper.DirectoryExists(potentialPath))
                {
                    name = pathHelper.GetFullPathWithIterator(potentialPath, ndContainerInfo);
                }
            }

            var localName = pathHelper.GetFileSystemName(name, parentFolderFullLocalPath);

            // Applies to Cabinet containers only. A CabinetFolder or Folder keeps its full local
            // name.
            if (ndContainerInfo.ContainerType == NdSyncContainerType.Cabinet && localName.Length > CabinetNameMaxLength)
            {
                var truncatedName = localName.Substring(0, CabinetNameMaxLength);

                localName = pathHelper.GetFileSystemName(truncatedName, parentFolderFullLocalPath);
            }

            return localName;
        }

        /// <summary>
        /// LocalPath stores the parent part of the relative container path. For example, A\B\C
        /// gives A\B. Both dates are read from the folder on disk, so the folder must already exist
        /// when this runs.
        /// </summary>
        private SyncItem SaveInfoAboutSynchronizedFolder(NdContainer ndContainerInfo, string parentContainerId, INdSyncStorage ndSyncStorage)
        {
            var syncItem = new SyncItem
            {
                UserId = ndContainerInfo.UserId,
                Identifier = ndContainerInfo.Identifier,
                EnvelopeId = ndContainerInfo.EnvelopeId,
                ParentContainerEnvelopeId = parentContainerId,
                NdName = ndContainerInfo.NdName,
                IsContainer = true,
                IsSynchronized = true,
                IsLinked = true,
                LocalName = ndContainerInfo.LocalName,
                LocalPath = Path.GetDirectoryName(ndContainerInfo.ContainerLocalPath),
                CreationDateUtc = fileInfoHelper.GetCreationTimeUtc(pathHelper.GetFileSystemFullPath(ndContainerInfo.ContainerLocalPath)),
                LastModifiedDateUtc = fileInfoHelper.GetLastWriteTimeUtc(pathHelper.GetFileSystemFullPath(ndContainerInfo.ContainerLocalPath)),
                ItemHasTooLongName = ndContainerInfo.ItemHasTooLongName,
                ItemsTooLongNameIterator = ndContainerInfo.ItemsTooLongNameIterator
            };

            ndSyncStorage.SyncItems.Add(syncItem);

            return syncItem;
        }
    }
}

/*
 * Downloads a document that is new on the server during pull sync. It skips when the parent is not
 * among the user's synchronized containers, or when the document still has upload entities that
 * have not reached Successful. It builds a local file name, truncating names that are too long,
 * and checks the length of a unique full path. It then hands file creation to a strategy from the
 * factory, passing the parent container's lock. After creation it writes an EnvId alternate data
 * stream, sets the file dates from the command and adds a SyncItem. A null return means no item
 * was produced.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersLocks;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.NewDocument;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.DocumentUploader.DAL.Models;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.DocumentUploader.DAL.Models.Enumerations;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;
using IFileInfoHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IFileInfoHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public class NewDocumentPullAction : GetDocumentPullActionBase
    {
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly IPathHelper pathHelper;
        private readonly IAlternateDataStreamManager alternateDataStreamManager;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
        private readonly IDocumentCreationStrategyFactory documentCreationStrategyFactory;
        private readonly ILongPathExceptionHelper longPathExceptionHelper;
        private readonly IDocumentUploaderStorageService documentUploaderStorageService;

        public NewDocumentPullAction(
            IUnityContainer unityContainer,
            IActionLogger actionLogger,
            IExceptionLogger exceptionLogger,
            IEnvironmentHelper environmentHelper,
            IEventStream globalEvents,
            IFileInfoHelper fileInfoHelper,
            IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter,
            IPathHelper pathHelper,
            IAlternateDataStreamManager alternateDataStreamManager,
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            IDocumentCreationStrategyFactory documentCreationStrategyFactory,
            ILongPathExceptionHelper longPathExceptionHelper,
            IDocumentUploaderStorageService documentUploaderStorageService)
            : base(
                  unityContainer,
                  actionLogger,
                  exceptionLogger,
                  environmentHelper,
                  globalEvents,
                  fileInfoHelper,
                  recentlySyncedDocumentsAdapter)
        {
            this.fileInfoHelper = fileInfoHelper;
            this.pathHelper = pathHelper;
            this.alternateDataStreamManager = alternateDataStreamManager;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.documentCreationStrategyFactory = documentCreationStrategyFactory;
            this.longPathExceptionHelper = longPathExceptionHelper;
            this.documentUploaderStorageService = documentUploaderStorageService;
        }

        public override PullActionType Type => PullActionType.Create;

        protected override SyncItem DownloadDocument(IContainerLockProvider containerLockProvider, INdSyncStorage ndSyncStorage)
        {
            // Only containers that GetSynchronizedContainers returns for this user count. A
            // container record outside that set is treated as not found.
            var parentContainerInfo = ndSyncStorage.SyncItems.GetSynchronizedContainers(ChangeCommand.UserId)
                .FirstOrDefault(containerSyncItem => containerSyncItem.EnvelopeId == ChangeCommand.ParentContainerId);
            if (parentContainerInfo == null)
            {
                SkipReason = PullActionSkipReason.ParentContainerNotFoundInDatabase;
                return null;
            }

            // Any upload entity for this user and document with a status other than Successful
            // makes the action skip with DocumentHasLocalNotProcessedChanges.
            if (CheckDocumentHasActiveMultipartUploads(ChangeCommand.UserId, ChangeCommand.ItemId))
            {
                SkipReason = PullActionSkipReason.DocumentHasLocalNotProcessedChanges;
                return null;
            }
                

            // The parent's stored RelativePath is turned into a full file-system path, and names
            // are built against that path.
            var fileSystemRootPath = pathHelper.GetFileSystemFullPath(parentContainerInfo.RelativePath);
            var isPathTruncated = false;
            var documentName = ChangeCommand.Name;

            // Documents pass true to the long-path checks, while the container action passes
            // false.
            if (pathHelper.CheckIfItemPathIsTooLongWithSupportedLongPaths(ChangeCommand.Name, true))
            {
                var truncatedName = pathHelper.GetTruncatedName(ChangeCommand.Name, ChangeCommand.ItemIdentifier, true);

                documentName = pathHelper.GetFileSystemName(truncatedName, fileSystemRootPath);
                isPathTruncated = true;
            }

            // GetFileSystemName runs again here whether or not the name was truncated.
            var localFileName = pathHelper.GetFileSystemName(documentName, fileSystemRootPath);
            // This path is used only for the length check below. It is replaced by whatever the
            // strategy returns.
            var uniqueFullPathToDocumentFile = ndSyncFileSystemOperationHelper.GetUniqueFullPathToFile(fileSystemRootPath, localFileName);

            if (pathHelper.CheckIfItemPathIsTooLong(uniqueFullPathToDocumentFile, true))
            {
                // The return below is reached only if the helper returns without throwing.
                longPathExceptionHelper.ThrowPathTooLongException();
                return null;
            }

            var parentContainerLockIdentifier = containerLockProvider.GetContainerLock(parentContainerInfo.EnvelopeId);
            // The strategy receives documentName, which may be truncated, rather than
            // localFileName.
            var newDocumentStrategy = documentCreationStrategyFactory.GetDocumentCreationStrategy(ChangeCommand, fileSystemRootPath, ndSyncStorage, documentName);
            uniqueFullPathToDocumentFile = newDocumentStrategy.CreateDocument(parentContainerLockIdentifier);
            
            // A null or empty path from the strategy ends the action with no stream, no date
            // changes and no SyncItem.
            if (string.IsNullOrEmpty(uniqueFullPathToDocumentFile))
                return null;

            // Stores the command's item id in an alternate data stream named EnvId on the created
            // file.
            alternateDataStreamManager.CreateAltStream(uniqueFullPathToDocumentFile, "EnvId", ChangeCommand.ItemId);

            // The dates are set before SaveInfoAboutSynchronizedDocument reads them back from the
            // file. The SyncItem therefore holds the values the file system reports after this
            // call.
            SetFileCreatedDate(uniqueFullPathToDocumentFile, ChangeCommand);
            SetFileModifiedDate(uniqueFullPathToDocumentFile, ChangeCommand);

            return SaveInfoAboutSynchronizedDocument(ChangeCommand, parentContainerInfo, uniqueFullPathToDocumentFile, ndSyncStorage, isPathTruncated);
        }

        /// <summary>
        /// LocalName comes from the path the strategy actually created, so it may differ from the
        /// server name. IsLinked is inherited from the parent container, and LastUpdatedDateUtc is
        /// the current UTC time.
        /// </summary>
        private SyncItem SaveInfoAboutSynchronizedDocument(
            ChangeCommand getDocumentChangeCommand,
            SyncItem parentContainerSyncItem,
            string createdDocumentFullPath,
            INdSyncStorage ndSyncStorage,
            bool itemHasTooLongName)
        {
            var documentSyncItem = new SyncItem
            {
                UserId = getDocumentChangeCommand.UserId,
                EnvelopeId = getDocumentChangeCommand.ItemId,
                Identifier = getDocumentChangeCommand.ItemIdentifier,
                LocalName = Path.GetFileName(createdDocumentFullPath),
                NdName = getDocumentChangeCommand.Name,
                LocalPath = parentContainerSyncItem.RelativePath,
                ParentContainerEnvelopeId = parentContainerSyncItem.EnvelopeId,
                IsContainer = false,
                IsSynchronized = true,
                IsLinked = parentContainerSyncItem.IsLinked,
                SyncMod = getDocumentChangeCommand.SyncMod,
                CreationDateUtc = fileInfoHelper.GetCreationTimeUtc(createdDocumentFullPath),
                LastModifiedDateUtc = fileInfoHelper.GetLastWriteTimeUtc(createdDocumentFullPath),
                LastUpdatedDateUtc = DateTime.UtcNow,
                ModificationSource = ModificationSourceEntity.PullSync,
                ItemHasTooLongName = itemHasTooLongName
            };

            ndSyncStorage.SyncItems.Add(documentSyncItem);

            return documentSyncItem;
        }

        private bool CheckDocumentHasActiveMultipartUploads(string userId, string documentId)
        {
            // Matches on user id and document id. Any status other than Successful counts as
            // active.
            var activeUploadEntities = documentUploaderStorageService.GetUploadEntity(i => string.Equals(i.UserId, userId) 
                                                                        && string.Equals(i.DocumentId, documentId) 
                                                                        && i.Status != UploadStatus.Successful);

            return activeUploadEntities.Any();
        }
    }
}

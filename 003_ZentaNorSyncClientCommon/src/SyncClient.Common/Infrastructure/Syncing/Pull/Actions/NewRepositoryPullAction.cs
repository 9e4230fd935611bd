/*
 * Creates the local record for a new repository, and for every repository after the user's first
 * also creates its folder. A record that already exists for the user and item makes the action
 * skip. Repositories are counted before the new record is added. When the count is zero, the
 * record gets an empty ContainerLocalPath and no folder is made. Otherwise a folder named after
 * the repository is created at its local name and that name becomes the ContainerLocalPath.
 */
using System.Linq;
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public class NewRepositoryPullAction : ContainerPullActionBase
    {
        private readonly IPathHelper pathHelper;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;

        public NewRepositoryPullAction(
            IUnityContainer unityContainer, 
            IActionLogger actionLogger,
            IExceptionLogger exceptionLogger,
            IPathHelper pathHelper,
            IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter,
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper) 
            : base(
                  unityContainer, 
                  actionLogger,
                  exceptionLogger,
                  envelopeIdToNdSyncContainerTypeConverter)
        {
            this.pathHelper = pathHelper;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
        }

        public override PullActionType Type => PullActionType.Create;
        public override NdSyncContainerType ContainerType => NdSyncContainerType.Repository;

        protected override void ExecutePullAction(INdSyncStorage ndSyncStorage)
        {
            // Find looks up by key values in the order UserId, ItemId. The new record is added to
            // storage but not saved by this method.
            var ndContainerFromDatabase = ndSyncStorage.NdContainers.Find(ChangeCommand.UserId, ChangeCommand.ItemId);
            if (ndContainerFromDatabase != null)
            {
                SkipReason = PullActionSkipReason.RepositoryAlreadyCreated;
                return;
            }

            ndContainerFromDatabase = CreateRepositoryFolder(ndSyncStorage);

            ndSyncStorage.NdContainers.Add(ndContainerFromDatabase);
        }

        private NdContainer CreateRepositoryFolder(INdSyncStorage ndSyncStorage)
        {
            var ndSyncContainer = new NdContainer
            {
                UserId = ChangeCommand.UserId,
                EnvelopeId = ChangeCommand.ItemId,
                Identifier = ChangeCommand.ItemIdentifier,
                NdName = ChangeCommand.Name,
                ContainerNdPath = ChangeCommand.Name,
                ContainerType = NdSyncContainerType.Repository,
                IsLinked = true
            };

            // The local name is derived relative to the sync root folder path, because
            // repositories sit at the top level.
            var localName = pathHelper.GetFileSystemName(ndSyncContainer.NdName, pathHelper.NdSyncRootFolderPath);
            ndSyncContainer.LocalName = localName;

            // Counted before this container is added, so a count of 0 means this is the user's
            // first repository.
            var repositoriesCount = ndSyncStorage.NdContainers.GetRepositories(ChangeCommand.UserId).Count();

            if (repositoriesCount == 0)
            {
                // For example, a user's first repository gets an empty relative path and no
                // folder. A second repository named Archive gets a folder, and its
                // ContainerLocalPath is Archive's file-system name.
                ndSyncContainer.ContainerLocalPath = string.Empty;

                return ndSyncContainer;
            }

            var fileSystemLocalPath = pathHelper.GetFileSystemFullPath(localName);

            // A single create attempt is made with the plain local name. The parent is passed as
            // null because a repository has no parent container.
            ndSyncFileSystemOperationHelper.CreateNdContainerFolderIfNotExists(
                fileSystemLocalPath,
                ndSyncContainer,
                null);

            ndSyncContainer.ContainerLocalPath = localName;

            return ndSyncContainer;
        }
    }
}

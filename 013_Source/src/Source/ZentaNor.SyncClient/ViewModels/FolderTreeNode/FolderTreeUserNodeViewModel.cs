/*
 * Root tree node for a signed-in user. Its `Id` serves as `UserId` for the whole subtree, and it
 * fetches the synchronized container ids once on behalf of every descendant. Expanding it asks the
 * sync client for the user's cabinets and groups them by repository. It keeps only repositories
 * whose status is "linked", warning the user when none are usable. It then creates one
 * auto-expanded repository node per group.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.ViewModels.Factories;
using NdRepositoryStatus = ZentaNor.Rest.Client.DTO.NdRepositoryStatus;

namespace ZentaNor.SyncClient.ViewModels.FolderTreeNode
{
    public class FolderTreeUserNodeViewModel : FolderTreeNodeViewModelBase
    {
        private readonly INdSyncClient ndSyncClient;

        /// <summary>
        /// Guards the one-time fetch in `SyncedContainersIds`; `volatile` lets the unlocked
        /// fast-path read see the published value.
        /// </summary>
        private readonly object obtainSyncedContainersIdsLock;
        private volatile ICollection<string> syncedContainersIds;

        public FolderTreeUserNodeViewModel(IFolderTreeNodeViewModelFactory folderTreeNodeViewModelFactory, IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger, INdSyncClient ndSyncClient, IActionLogger actionLogger)
            : base(folderTreeNodeViewModelFactory, dialogFactory, exceptionLogger, actionLogger)
        {
            this.ndSyncClient = ndSyncClient;
            obtainSyncedContainersIdsLock = new object();
        }

        public override BitmapSource Icon => null;

        public override string UserId => Id;

        public override ICollection<string> SyncedContainersIds
        {
            get
            {
                // This is double-checked locking: the first check skips the lock once the ids are
                // cached, and the second stops threads that waited on the lock from fetching
                // again. A null result from the client is not cached, so it is fetched again on
                // the next read.
                if (syncedContainersIds != null)
                {
                    return syncedContainersIds;
                }

                lock (obtainSyncedContainersIdsLock)
                {
                    if (syncedContainersIds == null)
                    {
                        syncedContainersIds = ndSyncClient.GetSynchronizedContainers();
                    }
                }

                return syncedContainersIds;
            }
        }

        public FolderTreeUserNodeViewModel Initialize(UserInfo userInfo)
        {
            // Passing null makes this node a tree root with an empty base path.
            Initialize(null);

            Name = userInfo.DisplayName;
            Id = userInfo.Id;
            Path = string.Empty;

            return this;
        }

        protected override OperationResult<ICollection<FolderTreeNodeViewModelBase>> GetContent()
        {
            // Each step gets the previous step's result: cabinets are grouped by `RepositoryId`,
            // narrowed to linked repositories, and turned into repository nodes.
            return ndSyncClient
                .GetUserCabinets()
                .ContinueWith(cabinets => cabinets.GroupBy(cabinet => cabinet.RepositoryId))
                .ContinueWith(FilterRepositories)
                .ContinueWith(repositoriesCabinets => CreateUserRepositoriesNodes(repositoriesCabinets));
        }

        private OperationResult<IEnumerable<IGrouping<string, NdCabinetInfo>>> FilterRepositories(
            IEnumerable<IGrouping<string, NdCabinetInfo>> repositoryCabinets)
        {
            return ndSyncClient
                .GetRepositoriesStatus()
                .ContinueWith(FilterRepositoriesWithMessage)
                .ContinueWith(repositories => GetLinkedRepositories(repositories).ToList())
                .ContinueWith(
                    linkedRepositories =>
                        repositoryCabinets.Where(repo => linkedRepositories.Contains(repo.Key)));
        }

        private IEnumerable<string> GetLinkedRepositories(IEnumerable<NdRepositoryStatus> repositories)
        {
            return repositories
                .Where(repository => repository.Status.Equals("linked", System.StringComparison.OrdinalIgnoreCase))
                .Select(repository => repository.RepositoryId);
        }

        private IEnumerable<string> GetPurgedRepositories(IEnumerable<NdRepositoryStatus> repositories)
        {
            return repositories
                .Where(repository => repository.Status.Equals("purged", System.StringComparison.OrdinalIgnoreCase))
                .Select(repository => repository.RepositoryId);
        }

        private ICollection<FolderTreeNodeViewModelBase> CreateUserRepositoriesNodes(
            IEnumerable<IEnumerable<NdCabinetInfo>> repositoriesCabinets)
        {
            return repositoriesCabinets.Select(CreateRepositoryNodeViewModel).ToList();
        }

        private FolderTreeNodeViewModelBase CreateRepositoryNodeViewModel(IEnumerable<NdCabinetInfo> repositoryCabinets)
        {
            var folderTreeNodeViewModelBase =
                FolderTreeNodeViewModelFactory.CreateRepositoryFolderTreeNodeViewModel(this,
                    repositoryCabinets);

            // Expanding at creation makes each repository node load its cabinets at once through
            // the base class's `IsExpanded` subscription.
            folderTreeNodeViewModelBase.IsExpanded = true;
            return folderTreeNodeViewModelBase;
        }

        private OperationResult<NdRepositoryStatus[]> FilterRepositoriesWithMessage(IEnumerable<NdRepositoryStatus> repositories)
        {
            // Warns only when no repository is linked and at least one is not purged. For statuses
            // [purged, unlinked]: linked is 0 and purged 1 ≠ 2, so the warning shows. For [purged,
            // purged] or an empty list the counts match, so there is no warning and linked
            // filtering later yields no repositories.
            if (GetLinkedRepositories(repositories).Any() == false && GetPurgedRepositories(repositories).Count() != repositories.Count())
            {
                var messageBox = new NdSyncMessageBoxViewModel(
                    Properties.Resources.NotAvailableRepositoriesWarningMessage,
                    Properties.Resources.NdSyncMessageBoxCaption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk,
                    ExceptionLogger,
                    ActionLogger);

                DialogFactory.ShowDialog<Views.NdSyncMessageBox>(messageBox, true);

                // The warning path returns an empty array, so no repository nodes are created.
                return new OperationResult<NdRepositoryStatus[]> { Result = new NdRepositoryStatus[0] };
            }

            return new OperationResult<NdRepositoryStatus[]> { Result = repositories.ToArray() };
        }
    }
}

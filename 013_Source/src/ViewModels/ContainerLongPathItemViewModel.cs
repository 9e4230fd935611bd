/*
 * Models a folder whose local path is too long and decides whether a new name fits the path
 * limits, and by how much it overruns them. Initialize loads the folder and its parent from sync
 * storage, along with the synchronized descendant folder and document that have the longest
 * relative paths. It then resolves the parent's relative and full paths before handing over to the
 * base class. The renaming checks measure those two descendants as if the folder's own segment
 * were replaced, because a folder name's length carries into every path beneath it.
 */
using System;
using System.IO;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using static ZentaNor.SyncClient.Common.DAL.DbSetExtensions.SyncItemsDbSetExtensions;

namespace ZentaNor.SyncClient.ViewModels
{
    public class ContainerLongPathItemViewModel : LongPathItemViewModel
    {
        /// <summary>
        /// Smallest space one folder level takes in a path. It reserves room in the parent path and
        /// stands in for the folder's own segment once that segment is removed.
        /// </summary>
        private const int MinLengthOfFolderLevelInPath = 2;

        private readonly IPathHelper pathHelper;
        private string parentContainerRelativePath;
        private string parentContainerFullPath;
        private string moveDestinationContainerPath;
        private NdContainer parentNdContainer;
        private NdContainer ndContainerWithTooLongPath;
        /// <summary>
        /// Both stay null when the folder is not in storage or has no synchronized descendant of
        /// that kind; the length checks then treat them as fitting.
        /// </summary>
        private SyncItem containerDeepestChildContainerSyncItem;
        private SyncItem containerDeepestChildDocumentSyncItem;

        public ContainerLongPathItemViewModel(
            INdSyncClient ndSyncClient,
            INdSyncStorageProvider ndSyncStorageProvider,
            IPathHelper pathHelper, IDialogFactory dialogFactory)
            : base(ndSyncClient, ndSyncStorageProvider, dialogFactory)
        {
            this.pathHelper = pathHelper;
        }

        public override string ParentContainerRelativeLocalPath => parentContainerRelativePath;

        /// <summary>
        /// Requires a parent path, a parent full path that leaves room for a minimal folder level
        /// under the folder limit, and both deepest descendants fitting with a minimal folder name.
        /// For example, with a limit of 248, the parent full path may be at most 245 characters.
        /// </summary>
        public override bool IsRenamingEnabled
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(parentContainerRelativePath))
                {
                    if (parentContainerFullPath.Length <
                        LongPathHelper.GetPathMaxLength(false) - MinLengthOfFolderLevelInPath &&
                        DoesChildItemFitInPathLengthLimitsWithParentContainerNamedToMinLengthName(
                            containerDeepestChildDocumentSyncItem))
                    {
                        if (DoesChildItemFitInPathLengthLimitsWithParentContainerNamedToMinLengthName(
                            containerDeepestChildContainerSyncItem))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        public override bool IsContainer => true;

        /// <summary>
        /// Loading from storage comes first because GetParentContainerRelativePath reads the move
        /// destination and parent container it sets; the full path needs the relative one, and the
        /// base Initialize runs last.
        /// </summary>
        public override void Initialize(LongPathItem longPathItem)
        {
            Name = longPathItem.Name;
            Extension = string.Empty;
            PopulateContainerItemsFromDatabase(longPathItem);
            parentContainerRelativePath = GetParentContainerRelativePath(longPathItem);
            parentContainerFullPath = string.IsNullOrWhiteSpace(parentContainerRelativePath)
                ? string.Empty
                : pathHelper.GetFileSystemFullPath(parentContainerRelativePath);

            base.Initialize(longPathItem);
        }

        /// <summary>
        /// For a move pull, the stored destination wins; otherwise the item's parent path, then the
        /// parent container's local path, then an empty string are tried, and an empty string
        /// disables renaming.
        /// </summary>
        private string GetParentContainerRelativePath(LongPathItem longPathItem)
        {
            if (IsMovePullAction(longPathItem))
            {
                return moveDestinationContainerPath;
            }

            return longPathItem.ParentContainerRelativePath ?? parentNdContainer?.ContainerLocalPath ?? string.Empty;
        }

        /// <summary>
        /// Storage is disposed before returning, so only loaded entities and paths remain; a folder
        /// missing from storage returns early and leaves the descendant fields null.
        /// </summary>
        private void PopulateContainerItemsFromDatabase(LongPathItem longPathItem)
        {
            using (var ndSyncStorage = NdSyncStorageProvider.GetNdSyncStorage())
            {
                if (IsMovePullAction(longPathItem))
                {
                    moveDestinationContainerPath = GetMoveDestinationContainerRelativePath(longPathItem, ndSyncStorage);
                }

                parentNdContainer =
                    ndSyncStorage.NdContainers.Find(longPathItem.UserId, longPathItem.ParentContainerEnvelopeId);
                ndContainerWithTooLongPath = ndSyncStorage.NdContainers.Find(longPathItem.UserId, longPathItem.EnvelopeId);

                if (ndContainerWithTooLongPath == null)
                {
                    return;
                }

                // Sorting synchronized descendants by relative path length descending lets
                // FirstOrDefault pick the longest path of each kind, the one that overflows first.
                var containerChildItems = ndSyncStorage.SyncItems
                    .GetTrackedChildItemsByPath(ndContainerWithTooLongPath.ContainerLocalPath, ndContainerWithTooLongPath.UserId)
                    .Where(containerChildSyncItem => containerChildSyncItem.IsSynchronized)
                    .ToList()
                    .OrderByDescending(i => i.RelativePath.Length).ToList();

                containerDeepestChildContainerSyncItem = containerChildItems
                    .FirstOrDefault(containerChildSyncItem => containerChildSyncItem.IsContainer);

                containerDeepestChildDocumentSyncItem = containerChildItems
                    .FirstOrDefault(containerChildSyncItem => !containerChildSyncItem.IsContainer);
            }
        }

        /// <summary>
        /// Returns the worst of three overruns. Each is length minus limit plus one, so a path
        /// exactly at the limit still counts as one too many; with a limit of 248, a 250-character
        /// proposal gives 3. A missing folder or descendant contributes 0.
        /// </summary>
        public override int CountExcessiveCharactersInFullPathAfterRenaming()
        {
            var proposedContainerNewFullPath = Path.Combine(parentContainerFullPath, FullName);

            var countOfExcessiveCharactersInProposedContainerFullPath =
                proposedContainerNewFullPath.Length - LongPathHelper.GetPathMaxLength(false) + 1;

            var rootDocPath = pathHelper.GetRootDocPath(proposedContainerNewFullPath);
            var countOfExcessiveCharactersInExistingContainerChildContainerFullPath =
                GetCountOfExcessiveCharactersInFolderChildItemFullPathAfterRenamingParentContainer(
                    ndContainerWithTooLongPath, containerDeepestChildContainerSyncItem, rootDocPath);

            var countOfExcessiveCharactersInExistingContainerChildDocumentFullPath =
                GetCountOfExcessiveCharactersInFolderChildItemFullPathAfterRenamingParentContainer(
                    ndContainerWithTooLongPath, containerDeepestChildDocumentSyncItem, rootDocPath);

            return Math.Max(countOfExcessiveCharactersInProposedContainerFullPath,
                Math.Max(countOfExcessiveCharactersInExistingContainerChildContainerFullPath,
                    countOfExcessiveCharactersInExistingContainerChildDocumentFullPath));
        }

        /// <summary>
        /// Substituting the parent path removes the folder's own segment, then the minimal level is
        /// added back; an excess of -3 becomes -1 and fits, while -1 becomes 1 and does not.
        /// </summary>
        private bool DoesChildItemFitInPathLengthLimitsWithParentContainerNamedToMinLengthName(
            SyncItem containerChildDeepestSyncItem)
        {
            if (ndContainerWithTooLongPath == null || containerChildDeepestSyncItem == null)
            {
                return true;
            }

            return GetCountOfExcessiveCharactersInFolderChildItemFullPathAfterRenamingParentContainer(
                ndContainerWithTooLongPath, containerChildDeepestSyncItem, parentContainerRelativePath) +
                MinLengthOfFolderLevelInPath /* folder level offset in local path */ <= 0;
        }

        private int GetCountOfExcessiveCharactersInFolderChildItemFullPathAfterRenamingParentContainer(
            NdContainer ndContainer,
            SyncItem containerChildSyncItem,
            string relativePathToRenamedContainer)
        {
            if (ndContainer == null || containerChildSyncItem == null)
            {
                return 0;
            }

            var localPathAfterContainerRenaming = containerChildSyncItem.RelativePath.Replace(
                ndContainer.ContainerLocalPath, relativePathToRenamedContainer);

            var path = pathHelper.GetFileSystemFullPath(localPathAfterContainerRenaming);

            // The flag is true for documents and false for folders, so each kind is measured
            // against its own limit.
            var itemMaxLength = LongPathHelper.GetPathMaxLength(!containerChildSyncItem.IsContainer);

            return path.Length - itemMaxLength + 1;
        }
    }
}

/*
 * Builds the top-level nodes of a cabinet from the membership data. By default these are Recent
 * and Favorite workspaces, followed by Folders. A cabinet takes a different path only when the
 * user is external in its repository and collaboration spaces are enabled. If that user may see
 * workspaces, the default nodes gain a Collaboration Spaces node. If not, the cabinet's content
 * becomes the paged list of collaboration spaces itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using Properties = ZentaNor.Client.Common.Properties;
using Resources = ZentaNor.Client.Presentation.Properties.Resources;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.LoadingStrategies
{
    public class CabinetWithWorkspacesLoadingStrategy : BaseContentLoadingStrategy<StorageItemInfo>
    {
        private readonly INdFileExplorerAdapter fileExplorerAdapter;
        private readonly ITaskFactoryHelper taskFactoryHelper;

        public CabinetWithWorkspacesLoadingStrategy(INdFileExplorerAdapter fileExplorerAdapter,
            ITaskFactoryHelper taskFactoryHelper)
        {
            this.fileExplorerAdapter = fileExplorerAdapter;
            this.taskFactoryHelper = taskFactoryHelper;
        }

        public override bool CanProcess(ItemViewModel item) => item is CabinetWithWorkspacesItemViewModel;

        protected override Task<OperationResult<List<StorageItemInfo>>> InternalLoad(ItemViewModel item, LoadingMode mode,
            SortingInfo sortingInfo, string operationId) =>
            taskFactoryHelper.StartNew(() =>
            {
                // This runs inside the task started by taskFactoryHelper, so the adapter calls
                // block a worker, not the caller.
                var membership = fileExplorerAdapter.GetMembership(null);
                if (membership.IsSuccessful)
                {
                    // Pairs every cabinet with its repository so the repository's UserType can be
                    // checked. The first cabinet whose Guid matches the item's model id is taken.
                    var cabinet = membership.Result.Repositories.SelectMany(repository => repository.Cabinets,
                            (repository, cabinet) => new { repository, cabinet })
                        .Where(cr => cr.cabinet.Guid.Equals(item.Model.Id)).Select(cr => new
                        {
                            cr.repository, cr.cabinet
                        }).FirstOrDefault();
                    if (cabinet != null && cabinet.repository.UserType == UserType.External && cabinet.cabinet.IsCollaborationSpaceEnabled)
                    {
                        var hasAccessWorkSpace = cabinet.cabinet.IsExternalHasAccessToWorkspaces;
                        if (hasAccessWorkSpace==true)
                        {
                            // HideFoldersNode controls whether the Folders node is left out in
                            // this branch only.
                            var defaultItems = GetDefaultItems(cabinet.cabinet.HideFoldersNode);
                            defaultItems.Add(new StorageItemInfo
                            {
                                Id = "CollaborationSpaces",
                                Name = Resources.CollaborationSpacesTitle,
                                ItemType = StorageItemType.CollaborationSpacesPath
                            });
                            return defaultItems.ToOperationResult();
                        }
                        // Full-content loads use pages of 20 and continue from the item's skip
                        // token. Other modes ask for 50 with an empty token, which starts from the
                        // beginning.
                        var maxCount = IsFullContentLoadingMode(mode) ? DEFAULT_MAX_COUNT : 50;
                        var result = fileExplorerAdapter.GetCollaborationSpaces(item.Model.Id, maxCount,
                            IsFullContentLoadingMode(mode) ? item.SkipToken : string.Empty, sortingInfo, operationId);
                        // Paging state is stored only for successful full-content loads, so other
                        // modes do not disturb the item's paging position.
                        if (result.IsSuccessful && IsFullContentLoadingMode(mode))
                        {
                            item.SkipToken = result.Result.Item1;
                            item.HasMoreResults = HasMoreResults(maxCount, result.Result?.Item2, result.Result?.Item1);
                        }
                        // Item1 of the adapter result holds the skip token and Item2 holds the
                        // list. The list is passed on with the adapter result, and it is null when
                        // there is no result.
                        return new OperationResult<List<StorageItemInfo>>(result, result.Result?.Item2);
                    }
                }
                // This is reached when membership fails, the cabinet is not found, or the cabinet
                // does not meet the external collaboration conditions. In every one of those cases
                // Folders is shown.
                return GetDefaultItems().ToOperationResult();
                // The list order is Recent, then Favorite, then Folders (when not hidden). Callers
                // may append further nodes after these.
                List<StorageItemInfo> GetDefaultItems(bool hideFolders = false)
                {
                    var favoriteWorkspaces = new StorageItemInfo
                    {
                        Id = "FavoriteWorkspaces",
                        Name = Properties.Resources.FavoriteWorkspacesTitle,
                        ItemType = StorageItemType.Library
                    };
                    var recentWorkspaces = new StorageItemInfo
                    {
                        Id = "RecentWorkspaces",
                        Name = Properties.Resources.RecentWorkspacesTitle,
                        ItemType = StorageItemType.History
                    };
                    var folderItems = new StorageItemInfo
                    {
                        Id = "Folders",
                        Name = Resources.FolderTitle,
                        ItemType = StorageItemType.Folders
                    };

                    var items = new List<StorageItemInfo> { recentWorkspaces, favoriteWorkspaces };
                    if (!hideFolders)
                    {
                        items.Add(folderItems);
                    }
                    return items;
                }
            });
    }
}

/*
 * Fetches the favorite workspaces of the parent item's model id on a worker task. The loading
 * mode, sorting and operation id are ignored, and no paging state is set.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.LoadingStrategies
{
    public class FavoriteWorkspacesLoadingStrategy : BaseContentLoadingStrategy<StorageItemInfo>
    {
        private readonly INdFileExplorerAdapter adapter;
        private readonly ITaskFactoryHelper taskFactoryHelper;

        public FavoriteWorkspacesLoadingStrategy(INdFileExplorerAdapter adapter, ITaskFactoryHelper taskFactoryHelper)
        {
            this.adapter = adapter;
            this.taskFactoryHelper = taskFactoryHelper;
        }

        public override bool CanProcess(ItemViewModel item) => item is FavoriteWorkspacesItemViewModel;

        protected override Task<OperationResult<List<StorageItemInfo>>> InternalLoad(ItemViewModel item, LoadingMode mode,
            SortingInfo sortingInfo, string operationId) =>
            taskFactoryHelper.StartNew(() => adapter.GetFavoriteWorkspaces(item.Parent.Model.Id));
    }
}

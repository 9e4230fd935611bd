/*
 * Loads the folders below a repository or cabinet view model by handing the item's Model to the
 * adapter, on a task started through the task factory helper.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.LoadingStrategies
{
    public class NdDirectoryLoadingStrategy : BaseContentLoadingStrategy<StorageItemInfo>
    {
        private readonly INdFileExplorerAdapter adapter;
        private readonly ITaskFactoryHelper taskFactoryHelper;

        public NdDirectoryLoadingStrategy(INdFileExplorerAdapter adapter, ITaskFactoryHelper taskFactoryHelper)
        {
            this.adapter = adapter;
            this.taskFactoryHelper = taskFactoryHelper;
        }

        public override bool CanProcess(ItemViewModel item)
        {
            // Both repository and cabinet view models map to this strategy, so changing this check
            // changes navigation for both.
            return item is RepositoryItemViewModel || item is CabinetItemViewModel;
        }

        protected override Task<OperationResult<List<StorageItemInfo>>> InternalLoad(ItemViewModel item, LoadingMode mode, SortingInfo sortingInfo, string operationId)
        {
            // Mode, sorting and operation id are not passed on, so every load returns whatever
            // directory listing the adapter gives for the model.
            return this.taskFactoryHelper.StartNew(() => this.adapter.GetDirectories(item.Model));
        }
    }
}

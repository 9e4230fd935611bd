/*
 * Loads the contents of a query view model page by page through the adapter, on a task started by
 * the task factory helper. Paging state lives on the item itself. Its SkipToken is sent only for
 * full-content loads and is then replaced by the token the adapter returns. HasMoreResults is
 * refreshed together with the token.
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
    public class NdQueryLoadingStrategy : BaseContentLoadingStrategy<StorageItemInfo>
    {
        private readonly INdFileExplorerAdapter adapter;
        private readonly ITaskFactoryHelper taskFactoryHelper;

        public NdQueryLoadingStrategy(INdFileExplorerAdapter adapter,
                                                 ITaskFactoryHelper taskFactoryHelper)
        {
            this.adapter = adapter;
            this.taskFactoryHelper = taskFactoryHelper;
        }

        public override bool CanProcess(ItemViewModel item)
        {
            return item is NdQueryItemViewModel;
        }

        protected override Task<OperationResult<List<StorageItemInfo>>> InternalLoad(ItemViewModel item, LoadingMode mode, SortingInfo sortingInfo, string operationId)
        {
            return this.taskFactoryHelper.StartNew(() =>
            {
                // Other modes send an empty skip token, so they read from the start without using
                // the item's paging position. ContainersOnly mode additionally asks the adapter
                // for containers only.
                var result = this.adapter.GetQueryContent(item.Model,
                    item.DocumentTypeFilter,
                    this.CheckEmailAttributesShouldBeLoaded(item.DocumentTypeFilter),
                    mode == LoadingMode.ContainersOnly,
                    sortingInfo,
                    IsFullContentLoadingMode(mode) ? item.SkipToken : string.Empty,
                    operationId);
                // Paging state changes only after a successful full-content load. A failed call
                // leaves the previous token in place, so the same page is requested again next
                // time.
                if (result.IsSuccessful && this.IsFullContentLoadingMode(mode))
                {
                    item.SkipToken = result.Result.Item1;
                    item.HasMoreResults = this.HasMoreResults(20, result.Result?.Item2, result.Result?.Item1);
                }
                // The list is the second tuple element. It is null when the adapter returned no
                // result.
                return new OperationResult<List<StorageItemInfo>>(result, result.Result?.Item2);
            });
        }
    }
}

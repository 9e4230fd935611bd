/*
 * Loads search results for a search item as a list of storage items. The loading framework asks
 * CanProcess whether this strategy handles an item, then calls InternalLoad, which runs the search
 * through the adapter on a task started by the task factory helper. The search's count is stored
 * on the search view model, and the item's paging state (skip token and whether more results
 * exist) is updated. Items without a parent Id, or items that are not search view models, get an
 * empty successful result without calling the adapter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.LoadingStrategies
{
    public class SearchLoadingStrategy : BaseContentLoadingStrategy<StorageItemInfo>
    {
        private readonly INdFileExplorerAdapter adapter;
        private readonly ITaskFactoryHelper taskFactoryHelper;

        public SearchLoadingStrategy(INdFileExplorerAdapter adapter, ITaskFactoryHelper taskFactoryHelper)
        {
            this.adapter = adapter;
            this.taskFactoryHelper = taskFactoryHelper;
        }

        public override bool CanProcess(ItemViewModel item)
        {
            return item is SearchItemViewModel;
        }

        protected override Task<OperationResult<List<StorageItemInfo>>> InternalLoad(ItemViewModel item, LoadingMode mode, SortingInfo sortingInfo, string operationId)
        {
            return this.taskFactoryHelper.StartNew(() =>
            {
                // The adapter is not called when NullCheck on the parent's Id yields null, which
                // covers a search item that has no container to search in.
                if (item.Parent.NullCheck(p => p.Id) == null)
                {
                    // only return empty result - do not execute search against Nd server
                    return new List<StorageItemInfo>().ToOperationResult();
                }
                
                SearchItemViewModel searchViewModel = item as SearchItemViewModel;
                if (searchViewModel == null)
                {
                    return new List<StorageItemInfo>().ToOperationResult();
                }

                // Only full-content loads pass the item's stored skip token; other modes send an
                // empty string in its place. A ContainersOnly mode is passed to the adapter as a
                // true flag.
                OperationResult<Tuple<string, List<StorageItemInfo>>> result = adapter.Search(searchViewModel.SearchRequest, mode == LoadingMode.ContainersOnly, item.DocumentTypeFilter, CheckEmailAttributesShouldBeLoaded(item.DocumentTypeFilter), sortingInfo, IsFullContentLoadingMode(mode) ? item.SkipToken : string.Empty, operationId);
                // The count is 0 when the result, its tuple or its list is null, so a failed
                // search still records an outcome.
                searchViewModel.LastOperationResult = new OperationResult<int>(result, result.Result?.Item2?.Count ?? 0);
                Tuple<string, List<StorageItemInfo>> searchResult = result.Result;
                // Paging state changes only after a successful full-content load, so failed or
                // partial loads leave the previous skip token and HasMoreResults as they were.
                if (result.IsSuccessful && IsFullContentLoadingMode(mode))
                {
                    item.SkipToken = searchResult.Item1;
                    item.HasMoreResults = this.HasMoreResults((int)searchViewModel.SearchRequest.PaginationItemsCount, searchResult?.Item2, searchResult?.Item1);
                }

                // The returned result keeps the search's status and carries only the item list,
                // which may be null when the search returned no tuple.
                return new OperationResult<List<StorageItemInfo>>(result, searchResult?.Item2);
            });
        }
    }
}

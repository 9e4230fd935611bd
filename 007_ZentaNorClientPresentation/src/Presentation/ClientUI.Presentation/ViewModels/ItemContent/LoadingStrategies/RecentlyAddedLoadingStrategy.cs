/*
 * Loads recently added documents only in FullContent mode and returns a completed empty list for
 * every other mode. A full load continues from the item's SkipToken and then stores the token the
 * adapter returns, which decides whether more pages remain.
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
    public class RecentlyAddedLoadingStrategy : BaseContentLoadingStrategy<StorageItemInfo>
    {
        private readonly INdFileExplorerAdapter adapter;
        private readonly ITaskFactoryHelper taskFactoryHelper;

        public RecentlyAddedLoadingStrategy(INdFileExplorerAdapter adapter, ITaskFactoryHelper taskFactoryHelper)
        {
            this.adapter = adapter;
            this.taskFactoryHelper = taskFactoryHelper;
        }

        public override bool CanProcess(ItemViewModel item)
        {
            return item is RecentlyAddedItemViewModel;
        }

        protected override Task<OperationResult<List<StorageItemInfo>>> InternalLoad(ItemViewModel item, LoadingMode mode, SortingInfo sortingInfo, string operationId)
        {
            // This prepared empty result is what any mode other than FullContent receives, without
            // calling the adapter.
            var result = Task.FromResult(new List<StorageItemInfo>().ToOperationResult());
            if (mode == LoadingMode.FullContent)
            {
                return this.taskFactoryHelper.StartNew(() =>
                {
                    // The email-attribute flag is derived by the base class from the item's
                    // document type filter.
                    var queryResult = this.adapter.GetRecentlyAddedDocuments(item.DocumentTypeFilter,
                        this.CheckEmailAttributesShouldBeLoaded(item.DocumentTypeFilter),
                        sortingInfo,
                        item.SkipToken,
                        operationId);
                    // Only a successful call updates paging, so after a failure the next full load
                    // retries from the same token.
                    if (queryResult.IsSuccessful)
                    {
                        item.SkipToken = queryResult.Result.Item1;
                        // A non-blank returned token means another page exists; a null, empty or
                        // whitespace token ends paging.
                        item.HasMoreResults = !string.IsNullOrWhiteSpace(item.SkipToken);
                    }
                    // The list is the second tuple element, or null if the adapter returned no
                    // result.
                    return new OperationResult<List<StorageItemInfo>>(queryResult, queryResult.Result?.Item2);
                });
            }
            return result;
        }
    }
}

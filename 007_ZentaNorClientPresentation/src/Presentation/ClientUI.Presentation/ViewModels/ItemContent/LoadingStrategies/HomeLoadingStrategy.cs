/*
 * Loads the home view's content for a HomeItemViewModel on a task started through the task factory
 * helper. The adapter returns groups of storage items, each paired with a string. When there is a
 * result, the groups are flattened into one list, and cabinets are dropped unless the base class
 * reports a full-content mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.LoadingStrategies
{
    public class HomeLoadingStrategy : BaseContentLoadingStrategy<StorageItemInfo>
    {
        private readonly INdFileExplorerAdapter adapter;
        private readonly ITaskFactoryHelper taskFactoryHelper;

        public HomeLoadingStrategy(INdFileExplorerAdapter adapter, ITaskFactoryHelper taskFactoryHelper)
        {
            this.adapter = adapter;
            this.taskFactoryHelper = taskFactoryHelper;
        }

        public override bool CanProcess(ItemViewModel item)
        {
            return item is HomeItemViewModel;
        }

        protected override Task<OperationResult<List<StorageItemInfo>>> InternalLoad(ItemViewModel item, LoadingMode mode, SortingInfo sortingInfo, string operationId)
        {
            return this.taskFactoryHelper.StartNew(() =>
            {
                var result = this.adapter.GetHomeContent(item.DocumentTypeFilter);
                if (result.HasResult)
                {
                    // Flattening keeps the adapter's group order. Groups of 3 and 2 items that
                    // hold one cabinet give 5 items in a full-content mode and 4 in any other
                    // mode.
                    return result.ToResult(new List<Tuple<string, List<StorageItemInfo>>>())
                        .SelectMany(pair => pair.Item2.Where(itemInfo => IsFullContentLoadingMode(mode) || itemInfo.ItemType != StorageItemType.Cabinet)).ToList().ToOperationResult(); //system structure does not contains inner cabinets
                }
                // When the adapter has no result, its outcome is carried over with an empty list,
                // so callers still receive a list rather than null.
                return new OperationResult<List<StorageItemInfo>>(result, new List<StorageItemInfo>());
            });
        }
    }
}

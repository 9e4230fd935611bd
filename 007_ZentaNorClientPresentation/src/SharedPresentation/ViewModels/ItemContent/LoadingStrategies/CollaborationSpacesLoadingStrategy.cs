/*
 * Lists the collaboration spaces of the cabinet above the item, in pages. Full-content loads use
 * pages of 20, resume from the item's skip token, and update the item's SkipToken and
 * HasMoreResults. Other modes fetch up to 50 items from the start and leave the paging state
 * alone.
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
    public class CollaborationSpacesLoadingStrategy : BaseContentLoadingStrategy<StorageItemInfo>
    {
        private readonly INdFileExplorerAdapter fileExplorerAdapter;
        private readonly ITaskFactoryHelper taskFactoryHelper;

        public CollaborationSpacesLoadingStrategy(INdFileExplorerAdapter fileExplorerAdapter, ITaskFactoryHelper taskFactoryHelper)
        {
            this.fileExplorerAdapter = fileExplorerAdapter;
            this.taskFactoryHelper = taskFactoryHelper;
        }

        public override bool CanProcess(ItemViewModel item) => item is CollaborationSpacesItemViewModel;

        protected override Task<OperationResult<List<StorageItemInfo>>> InternalLoad(ItemViewModel item, LoadingMode mode,
            SortingInfo sortingInfo, string operationId) =>
            taskFactoryHelper.StartNew(() =>
            {
                var maxCount = IsFullContentLoadingMode(mode) ? DEFAULT_MAX_COUNT : 50;
                // Collaboration spaces belong to the cabinet, so the id comes from the parent
                // cabinet rather than from this item.
                var cabinetId = item.GetParentCabinet().Model.Id;
                var result = fileExplorerAdapter.GetCollaborationSpaces(cabinetId, maxCount,
                    IsFullContentLoadingMode(mode) ? item.SkipToken : string.Empty, sortingInfo, operationId);
                if (result.IsSuccessful && IsFullContentLoadingMode(mode))
                {
                    // Item1 of the adapter result is the next skip token and Item2 is the page of
                    // items.
                    item.SkipToken = result.Result.Item1;
                    item.HasMoreResults = HasMoreResults(maxCount, result.Result?.Item2, result.Result?.Item1);
                }
                return new OperationResult<List<StorageItemInfo>>(result, result.Result?.Item2);
            });
    }
}

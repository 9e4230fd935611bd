/*
 * Supplies suggested recent locations for an email address. CanProcess accepts only
 * SuggestedRecentLocationsViewModel items. InternalLoad forwards that view model's
 * EmailAddressForSuggestion to the adapter on a task from the task factory helper.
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
    public class SuggestedRecentLocationsLoadingStrategy : BaseContentLoadingStrategy<RecentLocationStorageInfo>
    {
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly ITaskFactoryHelper taskFactoryHelper;

        public SuggestedRecentLocationsLoadingStrategy(INdFileExplorerAdapter ndFileExplorerAdapter,
            ITaskFactoryHelper taskFactoryHelper)
        {
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.taskFactoryHelper = taskFactoryHelper;
        }

        public override bool CanProcess(ItemViewModel item) =>
            item is SuggestedRecentLocationsViewModel;

        /// <summary>
        /// Mode, sorting and operationId are not used here; the adapter's result is returned
        /// unchanged. If the item is not a SuggestedRecentLocationsViewModel, the `as` cast yields
        /// null and null is passed as the email address.
        /// </summary>
        protected override Task<OperationResult<List<RecentLocationStorageInfo>>> InternalLoad(ItemViewModel item, LoadingMode mode, SortingInfo sortingInfo, string operationId)
        {
            return this.taskFactoryHelper.StartNew(() =>
                this.ndFileExplorerAdapter.GetSuggestiveRecentLocationsForEmailAddress(
                        (item as SuggestedRecentLocationsViewModel)?.EmailAddressForSuggestion));
        }
    }
}

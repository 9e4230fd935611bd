/*
 * Runs a free-text search inside the lookup dialog. UpdateFilterString turns the filter into a
 * search string, either a multi-value string when isMVP is set or a generated one. When that
 * string changes, the tab reloads at once if it is selected, or it is flagged to reload when it is
 * next selected. LoadItemsInternal queries the adapter with the current string and sorts the
 * results.
 */
using System.Linq;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.LookupDialog
{
    public class SearchLookupTabViewModel : LookupTabViewModel
    {
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private string filterString;

        public override string Header => Resources.FindResultCaption;
        public override string AutomationId => "Search";

        public SearchLookupTabViewModel(INdFileExplorerAdapter adapter, IMessageProvider messageProvider, IExceptionLogger exceptionLogger, ITaskFactoryHelper taskFactoryHelper) : base(adapter, messageProvider, exceptionLogger)
        {
            this.taskFactoryHelper = taskFactoryHelper;
        }
        /// <summary>
        /// Returns whether the search string changed; an unchanged string leaves the selection and
        /// items as they are.
        /// </summary>
        public bool UpdateFilterString(NdFilterViewModel filter)
        {
            var newFilter = isMVP ? filter.GetMultiValueSearchStrings() : filter.GenerateSearchString(false, false);
            var value = !string.Equals(filterString, newFilter);
            if (value)
            {
                // The selection is cleared before reloading because the old selection may not be
                // among the new results.
                ClearSelection();
                filterString = newFilter;
                if (IsSelected)
                {
                    LoadItems();
                    // The flag is reset because the items have just been loaded for the new
                    // string.
                    reloadOnSelected = false;
                }
                else
                {
                    reloadOnSelected = true;
                }
            }
            return value;
        }

        protected override async Task LoadItemsInternal()
        {
            var lookupItems = new System.Collections.Generic.List<LookupItem>();
            // A blank search string produces an empty list with no adapter call, and IsEmpty
            // becomes true.
            if (!string.IsNullOrWhiteSpace(filterString))
            {
                // Because of ConfigureAwait(false), the code that follows, including the Items
                // assignment, can run off the calling context.
                var result = await Task.Factory.StartNew(() => adapter.GetLookups(repositoryId, attributeId, parentKey, filterString, order, 0, includeClosedItems, null)).ConfigureAwait(false);
                if (result?.IsSuccessful == true && result?.HasResult == true)
                {
                    lookupItems.AddRange(result.Result);
                    // Results are sorted by Description when the lookup order is Description, and
                    // by Key in every other case.
                    lookupItems = lookupItems.OrderBy(item => order == NdLookupOrderByType.Description ? item.Description : item.Key).ToList();
                }
            }
            Items = lookupItems;
            IsEmpty = Items.Count == 0;
        }
    }
}

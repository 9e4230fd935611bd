/*
 * Fills the base tab's Items with the file explorer adapter's lookup query for the stored
 * repository, attribute, parent key, order and closed-item setting.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels.LookupDialog
{
    /// <summary>
    /// The lookup dialog's tab of every value of the attribute (its first page, in the chosen order).
    /// </summary>
    public class AllLookupTabViewModel : LookupTabViewModel
    {
        public AllLookupTabViewModel(INdFileExplorerAdapter adapter, IMessageProvider messageProvider, IExceptionLogger exceptionLogger)
            : base(adapter, messageProvider, exceptionLogger)
        {
        }

        public override string Header => Resources.EverythingCaption;

        public override string AutomationId => "All";

        protected override async Task LoadItemsInternal()
        {
            // The blocking adapter call runs on a task-pool thread; because of
            // ConfigureAwait(false), the lines after it may run on that thread.
            var result = await Task.Factory.StartNew(() => adapter.GetLookups(repositoryId, attributeId, parentKey, string.Empty, 0, order, includeClosedItems))
                .ConfigureAwait(false);
            // A null, failed or result-less answer becomes an empty list rather than an error.
            Items = result?.IsSuccessful == true && result.HasResult ? result.Result : new List<LookupItem>();
            IsEmpty = Items.Count == 0;
        }
    }
}

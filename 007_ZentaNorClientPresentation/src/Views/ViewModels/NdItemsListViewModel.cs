/*
 * Loads one portion of a directory's items, applying the current sort column when sorting is
 * requested. It packs the items, the columns to show and any grant-access info into a
 * LoadDirectoryContentResult. If the load does not complete, the operation is cancelled on the
 * explorer adapter and the token source is cancelled. The token source is disposed in every case,
 * so the caller must not reuse it.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.ViewModels.ItemContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Rest.Contracts.Models.V1;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public partial class NdItemsListViewModel : ViewModelReactiveObject
    {
        /// <summary>
        /// isCompleted turns true only after the result is fully built, which lets the finally
        /// block tell success from an exception or cancellation.
        /// </summary>
        private async Task<LoadDirectoryContentResult> LoadDirectoryContent(ItemViewModel directory, bool sort, string operationId, CancellationTokenSource cancellationTokenSource, bool isResultOfLoadingNewPortionOfItems) {
            bool isCompleted = false;
            try {
                SortingInfo sortingInfo = null;
                // sortingInfo is built only when sorting is requested and the current column has a
                // sort field. The provider's second argument is true only when sorting was
                // requested but no sortingInfo could be built: sort true with no sort field gives
                // true and null, and sort false gives false and null.
                if (sort && CurrentSortColumnInfo?.SortField != null) {
                    sortingInfo = new SortingInfo
                        {SortDescending = CurrentSortColumnInfo.SortDirection, SortField = CurrentSortColumnInfo.SortField.Value};
                }

                var items = await itemContentProvider.GetContent(directory, sort && sortingInfo == null, sortingInfo: sortingInfo, itemTypesToIgnore: null, operationId: operationId, token: cancellationTokenSource.Token);
                var newContent = new LoadDirectoryContentResult
                {
                    IsResultOfLoadingNewPortionOfItems = isResultOfLoadingNewPortionOfItems,
                    ColumnsToShowForDirectory = GetColumnsToDisplay(directory),
                    ContentItems = items.ToList(),
                    GrantAccessRequestInfo = GetDirectoryGrantAccessRequestInfoIfNeeded(items, directory)
                };

                isCompleted = true;
                return newContent;
            }
            finally
            {
                if (!isCompleted)
                {
                    try
                    {
                        // A failure while cancelling is logged rather than thrown, so the
                        // exception that ended the load is the one that propagates.
                        ndFileExplorerAdapter.CancelOperation(operationId);
                        cancellationTokenSource.Cancel();
                    }
                    catch (Exception ex)
                    {
                        exceptionLogger.Log(ex, true);
                    }
                }

                // Disposed on both the success and failure paths.
                cancellationTokenSource.Dispose();
            }
        }
    }
}

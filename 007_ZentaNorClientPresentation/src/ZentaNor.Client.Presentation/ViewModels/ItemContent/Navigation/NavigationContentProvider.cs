/*
 * Builds the child list of a navigation tree node by running every loading strategy that accepts
 * the node and turning the returned storage entries into navigation view models. Regular storage
 * strategies run first, then recent-location strategies, whose entries also carry server path
 * details. A failed load or an exception replaces the whole list with a single inline error row.
 * That row's refresh action reruns the same load and either selects a fresh error row or swaps the
 * parent's children for the new results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Extensions;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.LoadingStrategies;
using ZentaNor.Rest.Contracts.Enums;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    public class NavigationContentProvider : IItemContentProvider<ItemViewModel>
    {
        /// <summary>
        /// Queried in enumeration order; each strategy whose CanProcess accepts the parent node
        /// adds container entries to the result.
        /// </summary>
        private readonly IEnumerable<IContentLoadingStrategy<StorageItemInfo>> loadingStrategies;
        /// <summary>
        /// Entries from these strategies wrap a StorageItemInfo together with path details that are
        /// copied onto the created view model.
        /// </summary>
        private readonly IEnumerable<IContentLoadingStrategy<RecentLocationStorageInfo>> recentItemsLoadingStrategies;
        private readonly ViewModelFactory viewModelFactory;
        private readonly IExceptionLogger exceptionLogger;

        public NavigationContentProvider(IEnumerable<IContentLoadingStrategy<StorageItemInfo>> loadingStrategies,
            IEnumerable<IContentLoadingStrategy<RecentLocationStorageInfo>> recentItemsLoadingStrategies,
            ViewModelFactory viewModelFactory, IExceptionLogger exceptionLogger)
        {
            this.loadingStrategies = loadingStrategies;
            this.recentItemsLoadingStrategies = recentItemsLoadingStrategies;
            this.viewModelFactory = viewModelFactory;
            this.exceptionLogger = exceptionLogger;
        }

        /// <summary>
        /// Results from all matching strategies are appended into one list. The first unsuccessful
        /// load ends the method at once and discards anything already gathered.
        /// </summary>
        public async Task<IEnumerable<ItemViewModel>> GetContent(ItemViewModel item, bool sortByName, SortingInfo sortingInfo,
            IEnumerable<StorageItemType> itemTypesToIgnore, string operationId,
            CancellationToken? token = null)
        {
            var result = new List<ItemViewModel>();

            try
            {
                // The predicate is true when there is no token (null negated stays null, and ??
                // gives true) or the token is not cancelled, so enumeration stops at the first
                // strategy reached after cancellation.
                foreach (var strategy in this.loadingStrategies.Where(strategy => strategy.CanProcess(item))
                    .TakeWhile(a => !token?.IsCancellationRequested ?? true))
                {
                    var info = await strategy.Load(item, LoadingMode.ContainersOnly, sortingInfo, operationId)
                        .ConfigureAwait(false);

                    if (!info.IsSuccessful)
                    {
                        // The error row's text depends on the status, and its refresh action
                        // reuses this call's sorting, filter and sort flag.
                        return new List<ItemViewModel> {GetRefreshItem(item, info.Status, sortingInfo, itemTypesToIgnore, sortByName)};
                    }

                    if (info.HasResult)
                    {
                        // A null ignore list keeps every type. Entries for which the factory
                        // returns null are dropped rather than added as empty rows.
                        result.AddRange(info.Result.TakeWhile(a => !token?.IsCancellationRequested ?? true)
                            .Where(info => (itemTypesToIgnore == null || itemTypesToIgnore.All(type => type != info.ItemType)))
                            .Select(info => viewModelFactory.CreateNavigationItem(info, item)).Where(viewModel => viewModel != null));
                    }
                }

                foreach (var strategy in this.recentItemsLoadingStrategies.Where(strategy => strategy.CanProcess(item))
                    .TakeWhile(a => !token?.IsCancellationRequested ?? true))
                {
                    var info = await strategy.Load(item, LoadingMode.ContainersOnly, sortingInfo, operationId).ConfigureAwait(false);

                    if (!info.IsSuccessful)
                    {
                        return new List<ItemViewModel> { GetRefreshItem(item, info.Status, sortingInfo, itemTypesToIgnore, sortByName) };
                    }

                    if (info.HasResult)
                    {
                        // The type filter reads the nested StorageItemInfo, because
                        // recent-location entries are wrappers.
                        result.AddRange(info.Result.TakeWhile(a => !token?.IsCancellationRequested ?? true)
                                            .Where(info => (itemTypesToIgnore == null || itemTypesToIgnore.All(type => type != info.StorageItemInfo.ItemType)))
                                            .Select(info =>
                            {
                                var itemRes = viewModelFactory.CreateNavigationItem(info.StorageItemInfo, item);
                                if (itemRes != null)
                                {
                                    // Server path details are set only on a created view model;
                                    // null results skip this and are filtered out below.
                                    itemRes.ServerPath = info.Path;
                                    itemRes.ServerPathCollection = info.ServerPathCollection;
                                    itemRes.ShowRepositoryInPath = info.ShowRepositoryInPath;
                                }
                                return itemRes;
                            }).Where(viewModel => viewModel != null));
                    }
                }

                // Sorting by name happens only when it is requested and the parent allows it.
                // OrderBy is stable, so entries with equal names keep their load order.
                if (sortByName && item.IsChildItemsSortable)
                {
                    result = result.OrderBy(t => t.Name).ToList();
                }

                return result;
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e);
                // Any exception is reported with the general Failure status, so the row shows the
                // non-connection caption.
                return new List<ItemViewModel> { GetRefreshItem(item, OperationStatus.Failure, sortingInfo, itemTypesToIgnore, sortByName) };
            }
            finally
            {
                // If the token was cancelled, this throws OperationCanceledException even after a
                // return or a caught exception, so the caller gets the exception instead of the
                // list.
                token?.ThrowIfCancellationRequested();
            }
        }

        private ItemViewModel GetRefreshItem(ItemViewModel parent, OperationStatus status,
            SortingInfo sortingInfo, IEnumerable<StorageItemType> itemTypesToIgnore, bool sortByName)
        {
            // Reusing an inline error row already among the parent's children keeps one error row
            // in place across repeated failures.
            var errorItem = parent.Children?.OfType<IInlineErrorItem>().FirstOrDefault() ?? new NavigationUnavailableItemViewModel(parent);

            errorItem.ErrorMessage = status == OperationStatus.ConnectionFailure ?
                Resources.NavigationUnavailableNoConnectionCaption : Resources.NavigationUnavailableCaption;


            // Refresh reloads with a null operation id and no token, so the reload cannot be
            // cancelled.
            errorItem.RefreshAction = action =>
            {
                var task = this.GetContent(parent,
                    sortByName, sortingInfo, itemTypesToIgnore, null);
                task.ConfigureAwait(false);
                task.ContinueWith(t =>
                {
                    errorItem.IsRefreshing = false;
                    // The continuation runs after the task finishes. An error row in the new
                    // result means the reload failed again, and that row is selected.
                    var item = task.Result?.FirstOrDefault(item => item is IInlineErrorItem);
                    if (item != null)
                    {
                        item.IsSelected = true;
                    }
                    else
                    {
                        if ((errorItem as ItemViewModel)?.Parent is ItemViewModel errorParrent)
                        {
                            if (t.Result != null)
                            {
                                // The continuation is not tied to the UI thread, so replacing the
                                // children is queued on the main-thread scheduler. The parent is
                                // selected before that queued work runs.
                                RxApp.MainThreadScheduler.Schedule(() => errorParrent.SetChildren(t.Result.ToList()));
                            }

                            errorParrent.IsSelected = true;
                        }
                    }

                    // The caller's callback runs after either outcome has been handled.
                    action?.Invoke();

                });
            };

            return errorItem as ItemViewModel;
        }
    }
}

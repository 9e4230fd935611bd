/*
 * Sets up the tree view model's stores, its shown-items collection and its commands, and handles
 * collapsing. The expand and collapse commands only flip IsExpanded on the tree item they get.
 * Collapse handling runs inside ModifyItemsCollection, stops listening to the item's children and
 * hides them.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.FlatTree
{
    public abstract partial class FlatTreeViewModel<TItem>
    {
        /// <summary>
        /// Makes the flat list of the tree's shown items: an item's children are put under it when it is expanded and
        /// taken out when it is collapsed.
        /// </summary>
        protected FlatTreeViewModel(IExceptionLogger exceptionLogger)
        {
            this.exceptionLogger = exceptionLogger;
            // Concurrent dictionaries keyed by item; the two plain objects serve only as lock
            // targets.
            ExpandSubfoldersCancellationSources = new ConcurrentDictionary<object, CancellationTokenSource>();
            CreateExpandSubfoldersCancellationSourceLock = new object();
            expandSubscriptions = new ConcurrentDictionary<object, IDisposable>();
            childCollectionLock = new object();

            // Built with the main-thread scheduler; its change handler is attached here, once per
            // view model.
            Items = new SynchronizedObservableCollection<FlatTreeItemViewModel<TItem>>(RxApp.MainThreadScheduler);
            Items.CollectionChanged += Items_CollectionChanged;

            ItemExpanded = ReactiveCommand.Create();
            ItemExpanded.SubscribeSafe(item => SetExpanded(item, true), exceptionLogger);
            ItemCollapsed = ReactiveCommand.Create();
            ItemCollapsed.SubscribeSafe(item => SetExpanded(item, false), exceptionLogger);
            MouseClick = ReactiveCommand.Create();
            MouseDoubleClick = ReactiveCommand.Create();
            SelectItemCommand = ReactiveCommand.Create();
            ExpandSubfoldersCommand = ReactiveCommand.Create();
            ExpandSubfoldersCommand.SubscribeSafe(ExpandSubfolders, exceptionLogger);
        }

        private static void SetExpanded(object item, bool isExpanded)
        {
            // Parameters that are not tree items are ignored, so a command fired with another
            // object does nothing.
            if (item is FlatTreeItemViewModel<TItem> treeItem)
            {
                treeItem.IsExpanded = isExpanded;
            }
        }

        private void OnItemCollapsed(object obj)
        {
            if (obj is FlatTreeItemViewModel<TItem> item)
            {
                ModifyItemsCollection(() =>
                {
                    OnItemCollapsedInternal(obj);
                    // Once unsubscribed, changes to the collapsed item's children no longer reach
                    // ChildItemsOnCollectionChanged; the children are then taken out of the shown
                    // list.
                    item.Children.CollectionChanged -= ChildItemsOnCollectionChanged;
                    HideChildItems(item);
                });
            }
        }
    }
}

/*
 * Base class of the lookup dialog's tabs. Initialize stores the query settings that subclasses
 * read in LoadItemsInternal, and it hooks the dialog's apply command so that only the selected tab
 * records its picks in the shared recent list. A tab loads lazily: the first time it is selected
 * while enabled, and again after an order change made while it was hidden. LoadItems wraps the
 * subclass's loading with IsLoading and turns a failure into a logged, empty list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Rest.Contracts.Enums.V1;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.LookupDialog
{
    /// <summary>
    /// A tab of the lookup dialog: the lookup values it loads for one profile attribute and the ones the user picks in it.
    /// The values picked when the dialog is applied are remembered for the attribute's Recent tab.
    /// </summary>
    public abstract class LookupTabViewModel : ViewModelReactiveObject
    {
        protected readonly INdFileExplorerAdapter adapter;
        protected readonly IMessageProvider messageProvider;
        protected readonly IExceptionLogger exceptionLogger;

        protected string repositoryId;
        protected int attributeId;
        protected string parentKey;
        protected bool enableMultiSelect;
        protected bool isMVP;
        protected bool showParentWithChild;
        protected bool includeClosedItems;
        protected NdLookupOrderByType order;
        /// <summary>
        /// True while the tab still has to load on its next selection; it starts true so that the
        /// first selection loads.
        /// </summary>
        protected bool reloadOnSelected = true;

        private bool isSelected;
        private bool isEnabled = true;
        private bool isLoading;
        private bool isEmpty = true;
        private List<LookupItem> items = new List<LookupItem>();
        private LookupItem selectedItem;

        protected LookupTabViewModel(INdFileExplorerAdapter adapter, IMessageProvider messageProvider, IExceptionLogger exceptionLogger)
        {
            this.adapter = adapter;
            this.messageProvider = messageProvider;
            this.exceptionLogger = exceptionLogger;
            CrosspageSelectedItems = new ObservableCollection<LookupItem>();

            // Both sources are mapped to Unit, so subscribers learn only that the picks changed.
            // WhenAnyValue also emits the current value when subscribed, so each subscriber gets
            // one notification at once.
            SelectionChanged = this.WhenAnyValue(vm => vm.SelectedItem).Select(_ => (object) Unit.Default)
                .Merge(Observable.FromEventPattern(CrosspageSelectedItems, nameof(CrosspageSelectedItems.CollectionChanged)).Select(_ => (object) Unit.Default));

            // The flag is cleared before loading, so selecting the tab again does not reload it.
            // LoadItems is started without being awaited, and its own catch handles any failure.
            this.WhenAnyValue(vm => vm.IsSelected)
                .Where(selected => selected && reloadOnSelected && IsEnabled)
                .SubscribeSafe(_ =>
                {
                    reloadOnSelected = false;
                    LoadItems();
                }, exceptionLogger)
                .DisposeWith(this);
        }

        public abstract string Header { get; }

        public virtual string AutomationId => Header;

        /// <summary>
        /// This must run before the tab is first selected, because loading reads these fields;
        /// IsEnabled set here can also block the lazy load.
        /// </summary>
        public void Initialize(string repositoryId, int attributeId, string parentKey, bool enableMultiSelect, bool isMVP,
            IReactiveCommand<object> onApplyPressed, bool showParentWithChild, bool includeClosedItems, bool isEnabled, NdLookupOrderByType order)
        {
            this.repositoryId = repositoryId;
            this.attributeId = attributeId;
            this.parentKey = parentKey;
            this.enableMultiSelect = enableMultiSelect;
            this.isMVP = isMVP;
            this.showParentWithChild = showParentWithChild;
            this.includeClosedItems = includeClosedItems;
            this.order = order;
            IsEnabled = isEnabled;

            // Only the tab selected when apply is pressed records its picks. With multi-pick off,
            // that is SelectedItem, or nothing when no item is picked.
            onApplyPressed
                .Where(_ => IsSelected)
                .SubscribeSafe(_ => RecentLookupTabViewModel.Remember(repositoryId, attributeId, SelectedItems), exceptionLogger)
                .DisposeWith(this);
        }

        public bool IsSelected
        {
            get => isSelected;
            set => this.RaiseAndSetIfChanged(ref isSelected, value);
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set => this.RaiseAndSetIfChanged(ref isEnabled, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            set => this.RaiseAndSetIfChanged(ref isLoading, value);
        }

        public bool IsEmpty
        {
            get => isEmpty;
            set => this.RaiseAndSetIfChanged(ref isEmpty, value);
        }

        public List<LookupItem> Items
        {
            get => items;
            protected set
            {
                this.RaiseAndSetIfChanged(ref items, value);
                // PageItems only mirrors Items, so its change is raised along with it.
                this.RaisePropertyChanged(nameof(PageItems));
            }
        }

        /// <summary>Gets the values the tab shows.</summary>
        public List<LookupItem> PageItems => Items;

        /// <summary>Gets or sets the value picked when one value may be picked.</summary>
        public LookupItem SelectedItem
        {
            get => selectedItem;
            set => this.RaiseAndSetIfChanged(ref selectedItem, value);
        }

        /// <summary>Gets the values picked when several values may be picked.</summary>
        public ObservableCollection<LookupItem> CrosspageSelectedItems { get; }

        /// <summary>Gets a notification each time the picked values change.</summary>
        public IObservable<object> SelectionChanged { get; }

        /// <summary>
        /// The collection is copied, so the recent list gets a snapshot rather than the live
        /// collection.
        /// </summary>
        private IEnumerable<LookupItem> SelectedItems => enableMultiSelect
            ? CrosspageSelectedItems.ToList()
            : SelectedItem == null ? Enumerable.Empty<LookupItem>() : new[] { SelectedItem };

        public void ClearSelection()
        {
            SelectedItem = null;
            CrosspageSelectedItems.Clear();
        }

        /// <summary>
        /// A selected tab reloads at once in the new order. A hidden tab only raises
        /// reloadOnSelected, so selecting it later loads with the new order.
        /// </summary>
        public void UpdateOrder(NdLookupOrderByType newOrder)
        {
            order = newOrder;
            if (IsSelected)
            {
                LoadItems();
            }
            else
            {
                reloadOnSelected = true;
            }
        }

        /// <summary>Loads the tab's values; a failure is told to the user and leaves the tab empty.</summary>
        public async Task LoadItems()
        {
            // IsLoading is reset in finally, so it clears whether loading succeeded or failed.
            IsLoading = true;
            try
            {
                await LoadItemsInternal();
            }
            catch (Exception exception)
            {
                // On failure the exception is logged, and the tab shows no items with IsEmpty set
                // to true.
                exceptionLogger.Log(exception);
                Items = new List<LookupItem>();
                IsEmpty = true;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Subclasses set Items and IsEmpty here.
        /// </summary>
        protected abstract Task LoadItemsInternal();
    }
}

/*
 * Backs a lookup dialog where the user picks one or more lookup items from three tabs: recent, all
 * and search. The constructor wires the commands: search switches between the all and search tabs,
 * apply closes the dialog, and the sort-scope command calls the adapter off the UI thread.
 * Initialize must run before the search command or the selection tracking is used, because it
 * creates the three tabs, sets the filter's sort flags and chooses the starting tab. IsLoadingData
 * is shared state, written both from the tabs' loading flags and by ExecuteAsyncFunction.
 * CanSelectValue is recomputed from IsLoadingData, the selected tab and each tab's selection, and
 * it gates the apply command.
 */
using GongSolutions.Wpf.DragDrop.Utilities;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Extensions;
using ZentaNor.Client.Presentation.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.LookupDialog;
using ZentaNor.IoC;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class NetDocumentLookupViewModel : DialogReactiveObject, INetDocumentLookupViewModel
    {
        private NdFilterViewModel filter;
        private readonly INdFileExplorerAdapter adapter;
        private int attributeId;
        private string repositoryId;
        private string parentKey;
        private bool isLoadingData;
        private string content;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Background scheduler on which ExecuteAsyncFunction runs its work before results come
        /// back through SubscribeUISafe.
        /// </summary>
        private readonly IScheduler scheduler;
        /// <summary>
        /// Creates the three tab view models in Initialize.
        /// </summary>
        private readonly ViewModelFactory viewModelFactory;

        private bool enableMultiSelect;
        private LookupTabViewModel selectedTab;
        private bool canSelectValue;

        public NetDocumentLookupViewModel(INdFileExplorerAdapter adapter,
            IExceptionLogger exceptionLogger,
            IScheduler scheduler,
            ResizableDialogViewModel resizableDialogViewModel,
            ViewModelFactory viewModelFactory)
        {
            this.adapter = adapter;
            this.exceptionLogger = exceptionLogger;
            this.scheduler = scheduler;
            this.viewModelFactory = viewModelFactory;

            isLoadingData = false;
            Filter = new NdFilterViewModel();
            Tabs = new ObservablRangeCollection<LookupTabViewModel>();

            ResizableDialogViewModel = resizableDialogViewModel;
            // Passes the concrete runtime type, so a subclass would initialize the resizable
            // dialog with its own type.
            ResizableDialogViewModel.Initialize(GetType());

            SearchLookups = ReactiveCommand.Create();
            // Blank or whitespace search text returns the user to the all tab and disables the
            // search tab instead of running an empty search.
            SearchLookups
                .Where(_ => string.IsNullOrWhiteSpace(Filter.TextToFind))
                .SubscribeUISafe(_ =>
                    {
                        SelectedTab = AllLookupsTab;
                        SearchLookupsTab.IsEnabled = false;
                    }, exceptionLogger)
                .DisposeWith(this);

            // Non-blank text is pushed into the search tab before it is selected, so the tab shows
            // results for the current filter.
            SearchLookups
                .Where(_ => !string.IsNullOrWhiteSpace(Filter.TextToFind))
                .Subscribe(_ =>
                {
                    SearchLookupsTab.UpdateFilterString(filter);
                    SelectedTab = SearchLookupsTab;
                    SearchLookupsTab.IsEnabled = true;
                })
                .DisposeWith(this);

            // Combines the three tabs' loading flags into one, so any loading tab shows the dialog
            // as busy; for example, recent loading true with the others false gives true.
            this.WhenAnyValue(viewModel => viewModel.RecentLookupsTab.IsLoading,
                                     viewModel => viewModel.AllLookupsTab.IsLoading,
                                     viewModel => viewModel.SearchLookupsTab.IsLoading)
                                    .Select(tuple => tuple.Item1 || tuple.Item2 || tuple.Item3)
                                    .SubscribeUISafe(isLoading => { IsLoadingData = isLoading; }, this.exceptionLogger);

            SetMyDefaultSortScope = ReactiveCommand.Create();
            // Runs the adapter call through ExecuteAsyncFunction, so it stays off the UI thread
            // and any exception is logged rather than thrown.
            SetMyDefaultSortScope.Subscribe(_ => ExecuteAsyncFunction(() => adapter.SetMyDefaultSortScope(Filter.UseSortByKey))).DisposeWith(this);

            OnApplyPressed = ReactiveCommand.Create();
            // Apply only closes the dialog when CanSelectValue is true; otherwise the press is
            // dropped.
            OnApplyPressed
                .Where(_ => CanSelectValue)
                .SubscribeUISafe(_ => CloseDialogCommand.Execute(true), exceptionLogger)
                .DisposeWith(this);
        }

        /// <summary>
        /// Runs the function on the scheduler and packs either its result or its exception into a
        /// tuple. That lets failures reach the UI-thread subscriber as data instead of ending the
        /// observable. IsLoadingData is cleared on both paths, including when processResultAction
        /// throws.
        /// </summary>
        private void ExecuteAsyncFunction<T>(Func<T> asyncFunction, Action<T> processResultAction = null) where T : class
        {
            IsLoadingData = true;
            Observable.Start(() =>
                {
                    // The tuple carries either the result with a null exception or default(T) with
                    // the exception, so the subscriber only needs to check Item2.
                    try { return Tuple.Create(asyncFunction.Invoke(), (Exception)null); }
                    catch (Exception ex) { return Tuple.Create(default(T), ex); }
                }, scheduler)
                .SubscribeUISafe(result =>
                {
                    if (result.Item2 != null)
                    {
                        exceptionLogger.Handle(result.Item2);
                        IsLoadingData = false;
                    }
                    else
                    {
                        try { processResultAction?.Invoke(result.Item1); }
                        catch (Exception exc) { exceptionLogger.Handle(exc); }
                        finally { IsLoadingData = false; }
                    }
                }, exceptionLogger)
                .DisposeWith(this);
        }

        public void Initialize(string repositoryId,
            int attributeId,
            string parentKey,
            string name,
            string value,
            bool enableMultiSelect,
            bool searchPageOnly,
            bool showParentWithChild,
            bool isMVP,
            bool includeClosedItem,
            bool searchOnStart = false)
        {
            this.Content = name;
            this.RepositoryId = repositoryId;
            this.AttributeId = attributeId;
            this.ParentKey = parentKey;
            this.InitialValue = value;
            this.EnableMultiSelect = enableMultiSelect;
            this.IncludeClosedItems = includeClosedItem;
            // If the adapter call fails, the filter keeps its existing sort flags.
            var result = adapter.IsDefaultSortByKey();
            if (result.IsSuccessful)
            {
                Filter.UseSortByKey = result.Result;
                // Keeps the two sort flags opposite, so exactly one is set after a successful
                // read.
                Filter.UseSortByDescription = !Filter.UseSortByKey;
            }

            RecentLookupsTab =
                viewModelFactory.GeLookupTabViewModel<RecentLookupTabViewModel>()
                    .DisposeWith(this);
            // The recent and all tabs receive !searchPageOnly, while the search tab receives
            // searchPageOnly itself; every tab starts with the filter's current order.
            RecentLookupsTab.Initialize(repositoryId,
                                        attributeId,
                                        parentKey,
                                        enableMultiSelect,
                                        isMVP,
                                        OnApplyPressed,
                                        showParentWithChild,
                                        includeClosedItem,
                                        !searchPageOnly,
                                        Filter.OrderByType);

            AllLookupsTab =
                viewModelFactory.GeLookupTabViewModel<AllLookupTabViewModel>()
                    .DisposeWith(this);
            AllLookupsTab.Initialize(repositoryId,
                                     attributeId,
                                     parentKey,
                                     enableMultiSelect,
                                     isMVP,
                                     OnApplyPressed,
                                     showParentWithChild,
                                     includeClosedItem,
                                     !searchPageOnly,
                                     Filter.OrderByType);

            SearchLookupsTab = viewModelFactory.GeLookupTabViewModel<SearchLookupTabViewModel>()
                .DisposeWith(this);
            SearchLookupsTab.Initialize(repositoryId,
                                        attributeId,
                                        parentKey,
                                        enableMultiSelect,
                                        isMVP,
                                        OnApplyPressed,
                                        showParentWithChild,
                                        includeClosedItem,
                                        searchPageOnly,
                                        Filter.OrderByType);

            // The collection order, recent, all then search, is the order in which the tabs are
            // exposed through Tabs.
            Tabs.Add(RecentLookupsTab);
            Tabs.Add(AllLookupsTab);
            Tabs.Add(SearchLookupsTab);

            // Recomputes CanSelectValue when loading stops or starts, when the tab changes, or
            // when any tab's selection changes. It is true only when nothing is loading and
            // ResultValues is non-empty; for example, multi-select with two cross-page items and
            // no loading gives true.
            this.WhenAnyValue(x => x.IsLoadingData, x => x.SelectedTab)
                .Merge(RecentLookupsTab.SelectionChanged)
                .Merge(AllLookupsTab.SelectionChanged)
                .Merge(SearchLookupsTab.SelectionChanged)
                .Select(_ => !IsLoadingData && ResultValues?.Any() == true)
                .Subscribe(canSelect => CanSelectValue = canSelect)
                .DisposeWith(this);

            // Skip(1) drops the value that WhenAnyValue emits on subscription, so the tabs are not
            // reordered right after Initialize. Later toggles push the new order to every tab.
            this.WhenAnyValue(x => x.Filter.UseSortByKey)
                .Skip(1)
                .SubscribeSafe(_ =>
                    {
                        foreach (var tab in Tabs)
                            tab.UpdateOrder(Filter.OrderByType);
                    },
                    exceptionLogger)
                .DisposeWith(this);

            SearchOnStart = searchOnStart;
			// On a search start, the search tab takes the current filter and becomes selected.
			// Otherwise the recent items load first.
			if (SearchOnStart)
			{
                SearchLookupsTab.UpdateFilterString(Filter);
                SearchLookupsTab.IsEnabled = true;
                SelectedTab = SearchLookupsTab;
            }
            else
            {
                                // The continuation runs once the load task ends. IsCompleted is
                                // also true for faulted or cancelled tasks, so any ending with
                                // null or empty recent items switches to the all tab.
                                RecentLookupsTab.LoadItems().ContinueWith(task => { if (task.IsCompleted) { if (RecentLookupsTab.PageItems == null || RecentLookupsTab.PageItems.Count == 0) { SelectedTab = AllLookupsTab; } } });
            }
        }

        #region Filter
        public NdFilterViewModel Filter
        {
            get => filter;
            set => this.RaiseAndSetIfChanged(ref filter, value);
        }
        #endregion

        #region EnableMultiSelect
        public bool EnableMultiSelect
        {
            get => enableMultiSelect;
            set => this.RaiseAndSetIfChanged(ref enableMultiSelect, value);
        }
        #endregion

        #region CanSelectValue
        public bool CanSelectValue
        {
            get => canSelectValue;
            set => this.RaiseAndSetIfChanged(ref canSelectValue, value);
        }
        #endregion

        #region ResultValues
        /// <summary>
        /// Builds a new list on each read, so callers can change it without touching tab state.
        /// </summary>
        public List<LookupItem> ResultValues
        {
            get
            {
                if (SelectedTab != null)
                {
                    // In single-select mode the list holds zero or one item, the tab's
                    // SelectedItem. In multi-select mode it is a copy of the tab's cross-page
                    // selection.
                    return EnableMultiSelect == false
                        ? SelectedTab.SelectedItem == null ? new List<LookupItem>() : new List<LookupItem> { SelectedTab.SelectedItem }
                        : SelectedTab.CrosspageSelectedItems.ToList();
                }
                // Before a tab is selected, for example before Initialize, the result is an empty
                // list.
                return new List<LookupItem>();
            }
        }
        #endregion

        #region SearchLookups
        public IReactiveCommand<object> SearchLookups { get; set; }
        #endregion

        #region SetMyDefaultSortScope
        public IReactiveCommand<object> SetMyDefaultSortScope { get; set; }
        #endregion

        #region OnApplyPressed
        public IReactiveCommand<object> OnApplyPressed { get; set; }
        #endregion

        #region AttributeId
        public int AttributeId
        {
            get => attributeId;
            set => this.RaiseAndSetIfChanged(ref attributeId, value);
        }
        #endregion

        #region RepositoryId
        public string RepositoryId
        {
            get => repositoryId;
            set => this.RaiseAndSetIfChanged(ref repositoryId, value);
        }
        #endregion

        #region ParentKey
        public string ParentKey
        {
            get => parentKey;
            set => this.RaiseAndSetIfChanged(ref parentKey, value);
        }
        #endregion

        #region IsLoadingData
        public bool IsLoadingData
        {
            get => isLoadingData;
            set => this.RaiseAndSetIfChanged(ref isLoadingData, value);
        }
        #endregion

        #region Content
        public string Content
        {
            get => content;
            set => this.RaiseAndSetIfChanged(ref content, value);
        }
        #endregion

        /// <summary>
        /// Set only by Initialize, from its searchOnStart argument.
        /// </summary>
        public bool SearchOnStart { get; private set; }

        #region Value
        /// <summary>
        /// Holds the value argument given to Initialize.
        /// </summary>
        public string InitialValue { get; set; }
        #endregion

        #region IncludeClosedItems
        public bool IncludeClosedItems { get; private set; }
        #endregion

        #region ResizableViewModel
        public ResizableDialogViewModel ResizableDialogViewModel { get; private set; }
        #endregion

        #region Tabs
        public ObservablRangeCollection<LookupTabViewModel> Tabs { get; private set; }
        #endregion

        #region SearchLookupsTab
        public SearchLookupTabViewModel SearchLookupsTab { get; private set; }
        #endregion

        #region RecentLookupsTab
        public RecentLookupTabViewModel RecentLookupsTab { get; private set; }
        #endregion

        #region AllLookupsTab
        public AllLookupTabViewModel AllLookupsTab { get; private set; }
        #endregion

        #region SelectedTab
        /// <summary>
        /// Changing this raises the change that CanSelectValue's recomputation in Initialize
        /// listens for.
        /// </summary>
        public LookupTabViewModel SelectedTab
        {
            get => selectedTab;
            set => this.RaiseAndSetIfChanged(ref selectedTab, value);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Explicit interface members forward to the inherited change-notification methods, so
        /// callers holding only the interface can check or suspend notifications.
        /// </summary>
        bool INetDocumentLookupViewModel.AreChangeNotificationsEnabled()
        {
            return AreChangeNotificationsEnabled();
        }

        IDisposable INetDocumentLookupViewModel.DelayChangeNotifications()
        {
            return DelayChangeNotifications();
        }
        #endregion
    }

}

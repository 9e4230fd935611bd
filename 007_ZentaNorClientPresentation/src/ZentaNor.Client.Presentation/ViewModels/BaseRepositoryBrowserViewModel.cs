/*
 * Coordinates a repository browser made of a navigation tree, an items list, a search view model
 * and an optional details panel, using the tree's populated directory as the central state that
 * the other parts follow. The constructor only sets defaults and listens for force-close messages.
 * InitializeComponents must run next to store the child view models and build every reactive
 * subscription, because those subscriptions read the children straight away. A change of populated
 * directory flows to the items list, the address bar, the search container and the details panel.
 * Both search commands first navigate to a search container, then create or update a search node
 * and make it the populated directory.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Controls;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel;
using ZentaNor.Client.Presentation.ViewModels.DocumentLocation;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.ViewModels.Renaming;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;
using IEventStream = ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream;

namespace ZentaNor.Client.Presentation.ViewModels {
    public abstract class BaseRepositoryBrowserViewModel : ViewModelReactiveObject {
        /// <summary>
        /// Pack URI of the image that advancedSearchIcon loads the first time it is needed.
        /// </summary>
        private const string ADVANCED_SEARCH_ICON_URI = "pack://application:,,,/ZentaNor;component/Images/AdvancedSearchIcon.png";
        private readonly IExceptionLogger exceptionLogger;
        private readonly IMessageProvider messageProvider;
        private readonly ViewModelFactory viewModelFactory;
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        /// <summary>
        /// The four child view models below are assigned only in InitializeComponents and stay null
        /// before that call.
        /// </summary>
        private NavigationTreeViewModel navigationTreeViewModel;
        private NdItemsListViewModel ndItemsListViewModel;
        private SearchViewModel searchViewModel;
        private DetailsPanelViewModel detailsPanelViewModel;

        private bool isRepositoryEnabled;
        private List<AddressBarItemViewModel> addressBaritems;
        private AddressBarItemViewModel selectedAddressBarItem;
        private AddressBarStates addressBarState;
        private bool isSearchEnabled;
        /// <summary>
        /// Backs IsParentContainerBlocked despite the different name.
        /// </summary>
        private bool isParentDialogBlocked;
        private ISearchNodeHelper searchNodeHelper;
        /// <summary>
        /// Unlike most subscriptions here it is not tied to DisposeWith; OnViewUnloaded disposes it
        /// and clears the field.
        /// </summary>
        private IDisposable cancelOperationsObserverSubscription;

        /// <summary>
        /// Lazy defers loading until AdvancedSearchImage is first read, and Freeze makes the shared
        /// static bitmap read-only so any thread can use it.
        /// </summary>
        private static readonly Lazy<BitmapImage> advancedSearchIcon = new Lazy<BitmapImage>(() => {
            var image = new BitmapImage(new Uri(ADVANCED_SEARCH_ICON_URI));
            image.Freeze();
            return image;
        });

        /// <summary>
        /// Created in CreateNavigationSubscriptions, so IsWorkspacesViewTypeEnabled cannot be read
        /// before InitializeComponents has run.
        /// </summary>
        private ObservableAsPropertyHelper<bool> isWorkspacesViewTypeEnabledPropertyHelper;
        private EntryNameViewModel activeNameEditorViewModel;

        public BaseRepositoryBrowserViewModel(IExceptionLogger exceptionLogger, INdFileExplorerAdapter ndFileExplorerAdapter, IMessageProvider messageProvider, ViewModelFactory viewModelFactory,
            IEventStream eventStream, ISearchNodeHelper searchNodeHelper) {
            this.exceptionLogger = exceptionLogger;
            this.viewModelFactory = viewModelFactory;
            this.searchNodeHelper = searchNodeHelper;
            this.messageProvider = messageProvider;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            isSearchEnabled = true;
            isRepositoryEnabled = true;
            addressBaritems = new List<AddressBarItemViewModel>();
            selectedAddressBarItem = new AddressBarItemViewModel();
            // Uses the enum member name StandartMode as it is declared.
            addressBarState = AddressBarStates.StandartMode;
            // On a force-close message the Search and AdvancedSearch commands are rebuilt, and
            // both properties are raised so bindings pick up the new instances. It returns early
            // while SearchViewModel is still null, because CreateSearchCommandsSubscriptions
            // dereferences it.
            cancelOperationsObserverSubscription = eventStream.Of<ForceCloseDialogsMessage>().SubscribeSafe(_ => {
                if (SearchViewModel == null) {
                    return;
                }

                // The old commands are disposed before they are replaced, so their pipelines stop
                // feeding OnSearch.
                Search?.Dispose();
                AdvancedSearch?.Dispose();
                CreateSearchCommandsSubscriptions();
                this.RaisePropertyChanged(nameof(Search));
                this.RaisePropertyChanged(nameof(AdvancedSearch));
            }, exceptionLogger);
            // When the view reports unloading, OnViewUnloaded releases the force-close
            // subscription.
            ViewUnloaded = ReactiveCommand.Create().OnExecuteCompleted(_ => OnViewUnloaded()).DisposeWith(this);
        }

        #region public properties

        public List<AddressBarItemViewModel> AddressBarItems {
            get { return addressBaritems; }
            // The value stored is the result of AddressBarItemViewModel.LinkItems, not the list
            // passed in, and the change check compares against that result.
            set {
                this.RaiseAndSetIfChanged(ref addressBaritems, AddressBarItemViewModel.LinkItems(value));
            }
        }

        public AddressBarItemViewModel SelectedBarItem {
            get { return selectedAddressBarItem; }
            set { this.RaiseAndSetIfChanged(ref selectedAddressBarItem, value); }
        }

        public AddressBarStates AddressBarState {
            get { return addressBarState; }
            set { this.RaiseAndSetIfChanged(ref addressBarState, value); }
        }

        public bool IsRepositoryEnabled {
            get { return isRepositoryEnabled; }
            set { this.RaiseAndSetIfChanged(ref isRepositoryEnabled, value); }
        }

        public bool IsParentContainerBlocked {
            get { return isParentDialogBlocked; }
            set { this.RaiseAndSetIfChanged(ref isParentDialogBlocked, value); }
        }

        public bool IsSearchEnabled {
            get { return isSearchEnabled; }
            set { this.RaiseAndSetIfChanged(ref isSearchEnabled, value); }
        }

        public EntryNameViewModel ActiveNameEditorViewModel {
            get { return activeNameEditorViewModel; }
            set { this.RaiseAndSetIfChanged(ref activeNameEditorViewModel, value); }
        }

        public IReactiveCommand<object> Search { get; private set; }

        public IReactiveCommand<object> AdvancedSearch { get; private set; }

        public IReactiveCommand<object> ViewUnloaded { get; private set; }

        public bool IsWorkspacesViewTypeEnabled {
            get { return isWorkspacesViewTypeEnabledPropertyHelper.Value; }
        }

        public BitmapSource AdvancedSearchImage {
            get { return advancedSearchIcon.Value; }
        }

        #endregion

        #region Viewmodel parts

        public NdItemsListViewModel NdItemsListViewModel {
            get { return ndItemsListViewModel; }
        }

        public NavigationTreeViewModel NavigationTreeViewModel {
            get { return navigationTreeViewModel; }
        }

        public DetailsPanelViewModel DetailsPanelViewModel {
            get { return detailsPanelViewModel; }
        }

        public SearchViewModel SearchViewModel {
            get { return searchViewModel; }
        }

        #endregion

        #region commands

        public IReactiveCommand<object> OnDocumentLocationSelected { get; private set; }

        #endregion

        #region initialize

        /// <summary>
        /// The fields must be set before the Create* calls, because each of them reads the child
        /// view models through their properties. detailsPanelViewModel may be null: the
        /// version-pane wiring and InitializeSectionsActions both skip it. Unlike the other three
        /// children, it is not registered with DisposeWith here.
        /// </summary>
        public void InitializeComponents(NavigationTreeViewModel navigationTreeViewModel, NdItemsListViewModel ndItemsListViewModel, SearchViewModel searchViewModel,
            DetailsPanelViewModel detailsPanelViewModel) {
            this.navigationTreeViewModel = navigationTreeViewModel;
            this.ndItemsListViewModel = ndItemsListViewModel;
            this.searchViewModel = searchViewModel;
            this.detailsPanelViewModel = detailsPanelViewModel;

            NavigationTreeViewModel.DisposeWith(this);
            NdItemsListViewModel.DisposeWith(this);
            SearchViewModel.DisposeWith(this);

            // Commands and events
            CreateSearchCommandsSubscriptions();
            CreateAddressBarSubscriptions();
            CreateNavigationSubscriptions();
            CreateVersionPaneSubscriptions();
            CreateContainerRenamedSubscriptions();
            detailsPanelViewModel?.InitializeSectionsActions(this);
        }

        private void CreateContainerRenamedSubscriptions() {
            // Exposes whichever child has an active name editor. When both are non-null, the
            // tree's editor wins through the null-coalescing selector.
            this.WhenAnyValue(viewModel => viewModel.NavigationTreeViewModel.ActiveNameEditorViewModel, viewModel => viewModel.NdItemsListViewModel.ActiveNameEditorViewModel,
                    (navigationTreeNameEditorViewModel, ndItemsListNameEditorViewModel) => navigationTreeNameEditorViewModel ?? ndItemsListNameEditorViewModel)
                .SubscribeSafe(nameEditor => ActiveNameEditorViewModel = nameEditor, exceptionLogger);

            // A rename in one child is mirrored into the other. Because of the as cast, a
            // parameter that is not a StorageItemInfo reaches ActualizeContainerName as null.
            ndItemsListViewModel.ContainerRenamedCommand.SubscribeSafe(containerInfo => navigationTreeViewModel.ActualizeContainerName(containerInfo as StorageItemInfo),
                exceptionLogger);

            navigationTreeViewModel.ContainerRenamedCommand.SubscribeSafe(containerInfo => ndItemsListViewModel.ActualizeContainerName(containerInfo as StorageItemInfo),
                exceptionLogger);
        }

        /// <summary>
        /// Wired only when a details panel was supplied.
        /// </summary>
        private void CreateVersionPaneSubscriptions() {
            if (detailsPanelViewModel != null) {
                // Every change of the tree's populated directory is passed to
                // InvalidateVisualState.
                this.WhenAnyValue(viewModel => viewModel.NavigationTreeViewModel.PopulatedDirectory)
                    .SubscribeSafe(detailsPanelViewModel.InvalidateVisualState.Execute, exceptionLogger);
                // Switch keeps only the CollectionChanged events of the current SelectedItems
                // collection and drops the old one when it is replaced. A null collection emits a
                // single null event, so the panel still refreshes once. A newly assigned non-null
                // collection triggers a refresh only when its contents first change.
                this.WhenAnyValue(x => x.NdItemsListViewModel.SelectedItems)
                    .Select(collection => collection != null
                                              ? Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                                                  handler => collection.CollectionChanged += handler, handler => collection.CollectionChanged -= handler)
                                              : Observable.Start(() => (EventPattern<NotifyCollectionChangedEventArgs>) null))
                    .Switch()
                    .SubscribeSafe(_ => detailsPanelViewModel.RefreshContent.Execute(this.NdItemsListViewModel.SelectedItems), exceptionLogger);
            }
        }

        /// <summary>
        /// Builds Search and AdvancedSearch. Each call creates a fresh navigation command through
        /// CreateSearchCommand.
        /// </summary>
        private void CreateSearchCommandsSubscriptions() {
            var openSearchContainer = CreateSearchCommand(SearchViewModel.GetSearchRequest);

            // Search
            Search = ReactiveCommand.Create().DisposeWith(this);
            // Blank or whitespace-only text is dropped. Otherwise the navigation command runs, and
            // GetSearchRequest is only evaluated after the container has loaded.
            Search.Where(_ => !string.IsNullOrWhiteSpace(SearchViewModel.SearchText)).InvokeCommand(openSearchContainer);

            // Advanced Search
            AdvancedSearch =
                ReactiveCommand.Create(
                                   this.WhenAnyValue(vm => vm.IsSearchEnabled, vm => vm.IsParentContainerBlocked, vm => vm.NdItemsListViewModel.IsLoadingDirectoryContent,
                                           (searchEnabled, isParentDialogBlocked, isLoadingPopulatedDirectory) =>
                                               searchEnabled && !isParentDialogBlocked && !isLoadingPopulatedDirectory)
                                       .DistinctUntilChanged()
                                       .ObserveOn(RxApp.MainThreadScheduler))
                               .DisposeWith(this);

            // AdvancedSearch can execute only while search is enabled, the parent container is not
            // blocked and the list is not loading directory content. A null advanced request,
            // which comes back when no request is produced, ends that execution.
            AdvancedSearch.Select(_ => this.SearchViewModel.GetAdvancedSearchRequest(this.SearchViewModel.SearchContainer)).Where(searchRequest => searchRequest != null)
                          .SelectMany(async searchRequest => {
                              // The container counts as changed only when a container id was
                              // already set and differs from the request's id. For example,
                              // current "A" and request "B" gives true, while an empty current id
                              // gives false whatever the request holds.
                              var wasSearchContainerChanged = !string.IsNullOrEmpty(this.SearchViewModel.SearchContainer.ContainerId) &&
                                                              !string.Equals(this.SearchViewModel.SearchContainer.ContainerId, searchRequest.ContainerId);
                              if (wasSearchContainerChanged) {
                                  // The stale id and name are cleared before navigating, and the
                                  // navigation is forced to the cabinet; the container that loads
                                  // then re-initializes SearchViewModel.
                                  this.SearchViewModel.SearchContainer.ContainerId = null;
                                  this.SearchViewModel.SearchContainer.ContainerName = null;
                              }

                              // The loaded container may be null, in which case OnSearch shows
                              // NoCabinetSearchError instead of searching.
                              ItemViewModel loadedSearchContainer =
                                  await this.NavigationTreeViewModel.NavigateToSearchContainer(this.SearchViewModel.SearchContainer, forceCabinetNavigation: wasSearchContainerChanged);
                              if (wasSearchContainerChanged) {
                                  this.SearchViewModel.InitializeSearchContainer(loadedSearchContainer);
                              }

                              // Carries the container and the request together to the UI-thread
                              // subscriber.
                              return new {
                                  SearchContainer = loadedSearchContainer,
                                  SearchRequest = searchRequest
                              };
                          }).SubscribeUISafe(x => OnSearch(x.SearchContainer, x.SearchRequest), exceptionLogger);
        }

        /// <summary>
        /// Keeps the address bar and the search container in step with the tree's populated
        /// directory, loading the path off the UI thread and applying the result on it.
        /// </summary>
        private void CreateAddressBarSubscriptions() {
            // Combines the populated directory with the list's navigation flag, so a change to
            // either one re-runs the pipeline.
            this.WhenAnyValue(viewModel => viewModel.NavigationTreeViewModel.PopulatedDirectory, viewModel => viewModel.ndItemsListViewModel.IsNavigationEnabled, (directory, isNavigationEnabled) => new {
                                                                                                                                                                 directory,
                                                                                                                                                                 isNavigationEnabled
                                                                                                                                                             })
                .Select(tuple => {
                    // A null directory clears the address bar even when navigation is disabled,
                    // because this runs before the filter below.
                    if (tuple.directory == null) {
                        AddressBarItems = new List<AddressBarItemViewModel>();
                    }

                    // After this point only a non-null directory with navigation enabled
                    // continues. Its search container is initialized in the background, and only
                    // container items go on to build the address bar.
                    return tuple;
                }).Where(data => data.isNavigationEnabled && data.directory != null).Select(data => data.directory)
                .Do(selectedDirectory => Observable.Start(() => this.SearchViewModel.InitializeSearchContainer(selectedDirectory)))
                .Where(selectedDirectory => selectedDirectory.IsContainer)
                .Do(_ => {
                    // The bar shows a loading state while the path is being built.
                    AddressBarState = AddressBarStates.Loading;
                    // Search stays disabled until the UI subscriber's finally block runs. If a
                    // newer directory arrives, Switch discards the older result and the newer
                    // result re-enables search.
                    IsSearchEnabled = false;
                })
                .Select(selectedDirectory =>
                            Observable.Start(() =>
                                             new
                                             AddressBarLoadingResult() {
                                                 AddressBarItems = PathGeneratorHelper.GetCurrentElementLocation(selectedDirectory.GetParentLine(), (BaseNavigationTreeViewModel) navigationTreeViewModel, ndFileExplorerAdapter,
                                                     ((navigationTreeViewModel.PopulatedDirectory as CurrentDocumentItemViewModel)?.CurrentDocumentEchoInfo.Id)),
                                                 SelectedItemViewModel =
                                                 selectedDirectory
                                             })
                                .Catch((Exception e) => Observable.Return(new AddressBarLoadingResult() {
                                    Exception = e,
                                    SelectedItemViewModel =
                                    selectedDirectory
                                }))).Switch()
                .Select(loadingResult => Observable.Start(() => {
                    // Successful path results pass through unchanged. A failed one is rebuilt
                    // below so that search can still fall back to the item's cabinet.
                    if (loadingResult.Exception == null) {
                        return loadingResult;
                    }

                    // The cabinet is looked up only when the item has a Model. If that lookup
                    // throws, the Catch returns a result holding the new exception and no cabinet.
                    return new AddressBarLoadingResult() {
                        Exception = loadingResult.Exception,
                        SelectedItemViewModel = loadingResult.SelectedItemViewModel,
                        CabinetInfo =
                        loadingResult.SelectedItemViewModel.Model != null ? ndFileExplorerAdapter.GetItemCabinet(loadingResult.SelectedItemViewModel.Model).ToResultOrException() : null
                    };
                }).Catch((Exception e) => Observable.Return(new AddressBarLoadingResult() {
                    Exception = e,
                    SelectedItemViewModel = loadingResult.SelectedItemViewModel
                }))).Switch()
                .SubscribeUISafe(loadingResult => {
                    // Runs on the UI thread and decides the final bar state from the loading
                    // result.
                    try {
                        if (loadingResult.Exception != null) {
                            AddressBarState = AddressBarStates.Error;
                            exceptionLogger.Log(loadingResult.Exception, true);

                            // Even after an error, search gets a container when a cabinet was
                            // found or the item is itself a search item.
                            if (loadingResult.CabinetInfo != null || loadingResult.SelectedItemViewModel is SearchItemViewModel) {
                                // Can load search view
                                this.SearchViewModel.InitializeSearchContainer(loadingResult.CabinetInfo, loadingResult.SelectedItemViewModel);
                            }
                        } else {
                            AddressBarState = AddressBarStates.StandartMode;
                            AddressBarItems = loadingResult.AddressBarItems;

                            // SearchViewModel is initialized from the address bar path only when
                            // the selected item has no parent cabinet.
                            if (loadingResult.SelectedItemViewModel.GetParentCabinet() == null) {
                                this.SearchViewModel.InitializeSearchContainer(loadingResult.AddressBarItems, loadingResult.SelectedItemViewModel);
                            }
                        }
                    } finally {
                        // In the finally block, so search is re-enabled even if initializing the
                        // search container throws.
                        IsSearchEnabled = true;
                    }
                }, exceptionLogger);

            // The initial value is skipped. A selected bar item acts only when it has a Child or
            // when the tree shows a current-document item; a null item falls to the NullCheck
            // fallback of false.
            this.ObservableForProperty(vm => vm.SelectedBarItem, false, true)
                .Where(change => change.Value.NullCheck(v => v.Child != null || this.NavigationTreeViewModel.PopulatedDirectory is CurrentDocumentItemViewModel, false))
                .SubscribeUISafe(_ => {
                    try {
                        // The Tag decides the route. A LocationsTree navigates by path, an
                        // NdPathItem by id path, and anything else is cast to ItemViewModel and
                        // populated directly. A failed cast is caught below and shows the error
                        // state.
                        if (selectedAddressBarItem.Tag is LocationsTree) {
                            var path = selectedAddressBarItem.GetPath();
                            this.NavigationTreeViewModel.Navigate(path);
                            // Loading is set after Navigate. The populated-directory pipeline
                            // later switches it to StandartMode or Error.
                            AddressBarState = AddressBarStates.Loading;
                        } else if (selectedAddressBarItem.Tag is NdPathItem) {
                            var path = selectedAddressBarItem.GetIdsPath();
                            this.NavigationTreeViewModel.Navigate(path);
                            AddressBarState = AddressBarStates.Loading;
                        } else {
                            this.NavigationTreeViewModel.PopulatedDirectory = (ItemViewModel) selectedAddressBarItem.Tag;
                        }
                    } catch (Exception e) {
                        // Navigation failures from the bar are logged and shown as an address bar
                        // error rather than passed on.
                        AddressBarState = AddressBarStates.Error;
                        exceptionLogger.Log(e, true);
                    }
                }, exceptionLogger).DisposeWith(this);
        }

        /// <summary>
        /// Links the tree's populated directory to the items list, list directory selection back to
        /// the tree, document-location picks to navigation, and the workspaces view-type flag,
        /// which is true only for a WorkspacesVirtualContainer model.
        /// </summary>
        private void CreateNavigationSubscriptions() {
            OnDocumentLocationSelected = ReactiveCommand.Create().DisposeWith(this);
            // Only DocumentLocationItemViewModel parameters navigate, using their model path.
            OnDocumentLocationSelected.Where(item => item is DocumentLocationItemViewModel).SubscribeSafe(selectedDocumentLocation =>
                                                 this.NavigationTreeViewModel.Navigate(((DocumentLocationItemViewModel) selectedDocumentLocation).Model.GetPath()), exceptionLogger)
                                      .DisposeWith(this);

            // For each populated-directory change, BeforePopulateDirectory runs inside
            // exceptionLogger.Process before the list receives the directory, so search nodes and
            // parent expansion are updated first.
            this.NavigationTreeViewModel.WhenAnyValue(viewModel => viewModel.PopulatedDirectory)
                .SubscribeUISafe(directory => {
                    exceptionLogger.Process(() => BeforePopulateDirectory(directory));
                    this.NdItemsListViewModel.PopulatedDirectory = directory;
                }, exceptionLogger).DisposeWith(this);

            // Select populated directory child item in navigation tree
            NdItemsListViewModel.OnDirectorySelected = ReactiveCommandHelper.CreateSyncCommand(item => {
                // Opening a directory in the list selects the tree child with the same Model.Id.
                // Other items are ignored.
                if (item is DirectoryContentItemViewModel directoryContentItem) {
                    NavigationTreeViewModel.SelectPopulatedDirectoryChildItem(directoryContentItem.Model.Id);
                }
            }).DisposeWith(this);

            // Show workspaces view-type buttons only for workspaces directories
            isWorkspacesViewTypeEnabledPropertyHelper = this.NavigationTreeViewModel
                                                        .WhenAnyValue(viewModel => viewModel.PopulatedDirectory)
                                                        .Select(value => value.NullCheck(i => i.Model.NullCheck(j => j.ItemType == StorageItemType.WorkspacesVirtualContainer))).ToProperty(this,
                                                             m => m.IsWorkspacesViewTypeEnabled, false, RxApp.MainThreadScheduler).DisposeWith(this);
        }

        /// <summary>
        /// Releases view-bound resources. Because the field is set to null, a second unload skips
        /// the dispose.
        /// </summary>
        private void OnViewUnloaded() {
            navigationTreeViewModel.UnregisterUserErrorHandler();
            cancelOperationsObserverSubscription?.Dispose();
            cancelOperationsObserverSubscription = null;
        }

        #endregion

        /// <summary>
        /// Prepares the tree and search nodes before the items list shows a directory, which may be
        /// null.
        /// </summary>
        private void BeforePopulateDirectory(ItemViewModel directory) {
            // The list's workspaces view type is carried over only when both the tree's current
            // populated directory and the incoming directory are workspace items.
            if (this.NavigationTreeViewModel.PopulatedDirectory is NdWorkspaceItemViewModel && directory is NdWorkspaceItemViewModel workspaceItemViewModel) {
                workspaceItemViewModel.WorkspacesViewType = this.NdItemsListViewModel.WorkspacesViewType;
            }

            // Called for every directory, including null.
            searchNodeHelper.UpdateSearchNodes(directory);

            // Expands a collapsed parent so the populated directory is visible in the tree. A null
            // directory or parent is skipped by the null-conditional chain.
            if (directory?.Parent?.IsExpanded == false) {
                directory.Parent.IsExpanded = true;
            }
        }

        #region private helper methods

        /// <summary>
        /// Builds an async command that navigates to the current SearchContainer. With no
        /// canExecute supplied, it can always run. Each container it yields goes to OnSearch
        /// together with the request factory.
        /// </summary>
        private IReactiveCommand<ItemViewModel> CreateSearchCommand(Func<SearchRequest> getSearchRequest, IObservable<bool> canExecute = null) {
            var createSearchContainer =
                    ReactiveCommand.CreateAsyncTask(canExecute ?? Observable.Return(true), async _ => await navigationTreeViewModel.NavigateToSearchContainer(this.SearchViewModel.SearchContainer))
                                   .DisposeWith(this);

            createSearchContainer.SubscribeSafe(searchContainer => OnSearch(searchContainer, getSearchRequest), exceptionLogger).DisposeWith(this);

            return createSearchContainer;
        }

        /// <summary>
        /// A null container shows NoCabinetSearchError. A null request from the factory ends the
        /// search silently.
        /// </summary>
        private void OnSearch(ItemViewModel searchContainer, Func<SearchRequest> getSearchRequest) {
            if (searchContainer == null) {
                messageProvider.ShowInformation(Resources.NoCabinetSearchError);
                return;
            }

            var searchRequest = getSearchRequest();
            if (searchRequest == null) {
                return;
            }

            OnSearch(searchContainer, searchRequest);
        }

        /// <summary>
        /// Shared end point of both search commands. It checks the container, prepares the search
        /// node, then populates it.
        /// </summary>
        private void OnSearch(ItemViewModel searchContainer, SearchRequest searchRequest) {
            if (searchContainer == null) {
                messageProvider.ShowInformation(Resources.NoCabinetSearchError);
                return;
            }

            // Reuses an existing search node or creates one, then stores the request on it before
            // the node is processed.
            var searchNode = searchNodeHelper.GetOrCreateSearchNode();
            this.SearchViewModel.UpdateSearchParameters(searchNode, searchRequest);

            searchNodeHelper.ProcessNewSearchNode(searchContainer, searchNode, this.SearchViewModel.SearchContainer);
            // The node is populated last, so it already carries the new parameters when the
            // navigation and address bar subscriptions react.
            this.NavigationTreeViewModel.PopulatedDirectory = searchNode;
        }

        #endregion
    }
}

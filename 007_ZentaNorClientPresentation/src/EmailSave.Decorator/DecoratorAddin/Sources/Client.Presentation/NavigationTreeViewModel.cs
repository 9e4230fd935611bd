/*
 * A tree view model that turns mouse clicks, double clicks, context-menu openings and focus loss
 * into reactive commands. Those commands set PopulatedDirectory, toggle node expansion and track
 * container renaming. LoadNavigationItems rebuilds the fixed root nodes and starts repository
 * loading. Navigate first looks for the target among the ancestors of the populated directory and
 * otherwise asks for a path load. PopulatedDirectory is the shared state: commands write it,
 * GetNavigatedDirectoryObservable exposes it, and an add-favorite-workspace node reaching it opens
 * a dialog. Every subscription is tied to the view model's lifetime through DisposeWith.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using GongSolutions.Wpf.DragDrop;
using GongSolutions.Wpf.DragDrop.Utilities;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.ViewModels.Renaming;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ReactiveUI;
using ObservableExtensions = ZentaNor.Client.Presentation.Tools.ObservableExtensions;
using LocationNavigationSettings = ZentaNor.Client.Common.Contracts.Enums.LocationNavigationSettings;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class NavigationTreeViewModel : BaseNavigationTreeViewModel
    {
        private readonly IEnvironmentHelper environmentHelper;
        private bool showBrowseLocal;
        private bool isTreeFocused;
        private NdContainerItemViewModel contextMenuTargetObject;
        private EntryNameViewModel activeNameEditorViewModel;
        /// <summary>
        /// Holds the edit-mode subscription for the latest context-menu target; it is disposed and
        /// replaced each time a new container's menu opens.
        /// </summary>
        private IDisposable activeNameEditorViewModelSubscriptionDisposable;
        /// <summary>
        /// Holds the rename-finished subscription for the latest context-menu target, replaced
        /// together with the edit-mode subscription.
        /// </summary>
        private IDisposable selectedItemRenamingFinishedSubscriptionDisposable;

        public bool ShowEmailProducingMenuItems { get; set; } = true;

        public NavigationTreeViewModel(IInjectionContainer container,
            INdFileExplorerAdapter adapter,
            ViewModelFactory viewModelFactory,
            IDialogFactory dialogFactory,
            IExceptionLogger exceptionLogger,
            IScheduler asyncSchedulerInstance,
            IItemContentProvider<ItemViewModel> itemContentProvider,
            ICabinetManagementAdapter cabinetManagementAdapter,
            IEnvironmentHelper environmentHelper)
            : base(container, adapter, viewModelFactory, dialogFactory, exceptionLogger, asyncSchedulerInstance, itemContentProvider, cabinetManagementAdapter)
        {
            // Selects the parameter as the populated directory and flips its expansion; the hard
            // cast requires the parameter to be an ItemViewModel.
            PopulateAndChangeExpandedStat = ReactiveUI.ReactiveCommand.Create()
                .DisposeWith(this);
            PopulateAndChangeExpandedStat
                .SubscribeSafe(o =>
                {
                    PopulatedDirectory = (ItemViewModel)o;
                    PopulatedDirectory.IsExpanded = !PopulatedDirectory.IsExpanded;
                }, exceptionLogger)
                .DisposeWith(this);

            // Wait placeholders are skipped, so a loading placeholder never becomes the populated
            // directory. Unavailable-navigation nodes refresh their content and refocus the tree
            // when the refresh calls back. A null parameter clears PopulatedDirectory.
            PopulateDirectoryCommand = ReactiveUI.ReactiveCommand.Create()
                .OnExecuteCompleted(
                    populatedDirectory =>
                    {
                        if (!(populatedDirectory is WaitItemViewModel))
                        {
                            (populatedDirectory as NavigationUnavailableItemViewModel)?.RefreshContent(() => IsTreeFocused = true);

                            PopulatedDirectory = (ItemViewModel)populatedDirectory;
                        }
                    })
                .DisposeWith(this);
            // A single click only populates; expansion is left to double click or the expander.
            MouseClick
                .SubscribeSafe(PopulateDirectoryCommand.Execute, exceptionLogger)
                .DisposeWith(this);
            // Expansion is toggled only when the node shows an expander, but the node is populated
            // either way. A non-ItemViewModel argument reaches the command as null.
            MouseDoubleClick
                .SubscribeSafe(@object =>
                {
                    var currentViewModel = @object as ItemViewModel;
                    if (currentViewModel != null && currentViewModel.IsExpanderVisible)
                        currentViewModel.IsExpanded = !currentViewModel.IsExpanded;
                    PopulateDirectoryCommand.Execute(currentViewModel);
                }, exceptionLogger)
                .DisposeWith(this);

            NavigateToParent = ReactiveUI.ReactiveCommand.Create().DisposeWith(this);
            // The Where guard stops at a root node. The property is set rather than the field, so
            // HighlightedDirectory observers, including parent expansion, are notified.
            NavigateToParent
                .Where(_ => highlightedDirectory.Parent != null)
                .SubscribeSafe(_ => HighlightedDirectory = highlightedDirectory.Parent, exceptionLogger)
                .DisposeWith(this);

            // Clears IsTreeFocused once the command completes; SetFocusOnTree and the refresh and
            // dialog paths set it back to true.
            LostFocusCommand = ReactiveUI.ReactiveCommand.Create()
                .OnExecuteCompleted(_ => { IsTreeFocused = false; })
                .DisposeWith(this);

            // Executed with the renamed container's StorageItemInfo after its rename finishes,
            // after tree names are actualized.
            ContainerRenamedCommand = ReactiveUI.ReactiveCommand.Create().DisposeWith(this);

            ItemContextMenuOpening = ReactiveUI.ReactiveCommand.Create().DisposeWith(this);
            // Only container items pass the filter; each accepted opening re-targets the rename
            // and edit-mode subscriptions.
            ItemContextMenuOpening
                .Where(targetItem => targetItem is NdContainerItemViewModel ndContainerItemViewModel
                                     && !ReferenceEquals(contextMenuTargetObject, targetItem))
                .SubscribeUISafe(targetItem =>
                {
                    // Drops the previous target's subscriptions first, so rename events from an
                    // older target no longer update the tree or fire ContainerRenamedCommand.
                    selectedItemRenamingFinishedSubscriptionDisposable?.Dispose();
                    activeNameEditorViewModelSubscriptionDisposable?.Dispose();

                    var contextMenuTargetObject = (NdContainerItemViewModel)targetItem;

                    // The model can be replaced later
                    // to prevent bug with incorrect location after renaming folder
                    // we need to save db model itself
                    var containerInfo = contextMenuTargetObject.Model;

                    // When renaming finishes, every tree node with the same Id gets the new name,
                    // then listeners are notified with the captured model.
                    selectedItemRenamingFinishedSubscriptionDisposable = contextMenuTargetObject.EntryNameViewModel.RenamingFinishedCommand
                        .SubscribeSafe(_ =>
                        {
                            ActualizeContainerName(containerInfo);
                            ContainerRenamedCommand.Execute(containerInfo);
                        }, exceptionLogger);

                    // ActiveNameEditorViewModel holds the target's name editor while it is in edit
                    // mode and is null otherwise.
                    activeNameEditorViewModelSubscriptionDisposable = contextMenuTargetObject.WhenAny(viewModel => viewModel.EntryNameViewModel.IsInEditMode, viewModel => viewModel)
                        .SubscribeUISafe(change =>
                        {
                            ActiveNameEditorViewModel = change.Value
                                ? contextMenuTargetObject.EntryNameViewModel
                                : null;
                        }, exceptionLogger);
                }, exceptionLogger)
                .DisposeWith(this);
            // ReSharper disable once PossibleNullReferenceException
            this.ObservableForProperty(viewModel => viewModel.HighlightedDirectory)
                .SubscribeUISafe(OnSelectedDirectoryChanged, exceptionLogger)
                .DisposeWith(this);
            // Merges both commands' parameters with PopulatedDirectory changes. An
            // add-favorite-workspace node arriving by any of these paths opens the workspace
            // selector.
            Observable.Merge<object>(PopulateAndChangeExpandedStat, PopulateDirectoryCommand, this.ObservableForProperty(viewModel => viewModel.PopulatedDirectory))
                .Where(directory => directory is AddFavoriteWorkspaceItemViewModel)
                .Select(directory => (AddFavoriteWorkspaceItemViewModel)directory)
                .SubscribeUISafe(directory =>
                {
                    InvokeAddWorkspaceSelector(directory);
                }, exceptionLogger)
                .DisposeWith(this);

            this.environmentHelper = environmentHelper;
            // Recent documents are shown by default; callers may turn this off before
            // LoadNavigationItems.
            ShowRecentDocuments = true;
        }

        /// <summary>
        /// WhenAnyValue emits the current PopulatedDirectory on subscription and then each change.
        /// </summary>
        protected override IObservable<ItemViewModel> GetNavigatedDirectoryObservable()
        {
            return this.WhenAnyValue(vm => vm.PopulatedDirectory);
        }

        /// <summary>
        /// can return null, if current directory is WorkspaceItemViewModel
        /// </summary>
        public override ItemViewModel GetCurrentNavigatedDirectory()
        {
            return PopulatedDirectory;
        }

        /// <summary>
        /// Starts from the Level 0 items and walks each subtree; a null containerInfo does nothing.
        /// ToList takes a snapshot of the roots before the walk.
        /// </summary>
        public void ActualizeContainerName(StorageItemInfo containerInfo)
        {
            if (containerInfo != null)
            {
                var rootDirectories = Items.OfType<ItemViewModel>()
                    .Where(i => i.Level == 0);

                foreach (var rootDirectory in rootDirectories.ToList())
                    ActualizeChildContainerNamesRecursively(rootDirectory, containerInfo);
            }
        }

        private void ActualizeChildContainerNamesRecursively(ItemViewModel item, StorageItemInfo containerInfo)
        {
            // string.Equals compares ordinally. Every matching node in the whole subtree is
            // updated, not only the first one found.
            if (string.Equals(item.Model?.Id, containerInfo.Id))
                (item as NdContainerItemViewModel)?.EntryNameViewModel?.UpdateOriginalName(containerInfo.Name);

            foreach (var subItem in item.Children)
                ActualizeChildContainerNamesRecursively(subItem, containerInfo);
        }

        /// <summary>
        /// The parent is reloaded and the new item selected only when the dialog returns true.
        /// LoadFinished and tree refocus run whether the dialog was confirmed or cancelled.
        /// </summary>
        private async Task InvokeAddWorkspaceSelector(AddFavoriteWorkspaceItemViewModel currentViewModel)
        {
            var parentCabinet = currentViewModel.GetParentCabinet();

            var viewModel = ViewModelFactory.CreateAddWorkspaceViewModel(parentCabinet.Model);

            var result = DialogFactory.ShowDialog<AddWorkspaceWindow>(viewModel);

            if (result.HasValue && result.Value)
            {
                var parent = currentViewModel.Parent;

                // Uses the current loading token, or an uncancellable default token when no load
                // has been started.
                await LoadItemContent(parent, ItemsLoadingCancellationToken?.Token ?? default, null);

                // Finds the freshly added workspace among the reloaded children; if none matches,
                // PopulatedDirectory stays unchanged.
                var element = parent.Children.FirstOrDefault(x => x.Id.AreIdsEqual(viewModel.AddedItem?.Id));

                if (element != null)
                    PopulatedDirectory = element;
            }

            LoadFinished.Execute(null);

            IsTreeFocused = true;
        }

        /// <summary>
        /// Expands only the immediate parent of the newly highlighted directory, so it becomes
        /// visible. A null or root selection changes nothing.
        /// </summary>
        private void OnSelectedDirectoryChanged(IObservedChange<NavigationTreeViewModel, ItemViewModel> change)
        {
            var navigatedDirectory = change.Value;
            if (navigatedDirectory?.Parent != null)
            {
                navigatedDirectory.Parent.IsExpanded = true;
            }
        }

        /// <summary>
        /// Looking for the closest parent for given container
        /// Then show it in navigation tree
        /// </summary>
        /// <param name="containerId"> file or folder identifier </param>
        private bool NavigateToClosestParent(string containerId)
        {
            // Returns false when the id is empty, nothing is populated yet, or no ancestor
            // matches. The caller then falls back to a path load.
            var isPopulated = false;

            if (!string.IsNullOrEmpty(containerId) && PopulatedDirectory != null)
            {
                var parent = ClosestParent(PopulatedDirectory, containerId);

                if (parent != null)
                {
                    PopulatedDirectory = parent;
                    isPopulated = true;
                }
            }

            return isPopulated;
        }

        /// <summary>
        /// Walks upward from current, checking current and then each ancestor, and returns the
        /// first match. Example: for populated C under B under A and id B, C fails, its parent B
        /// matches, and B is returned. Descendants are never searched.
        /// </summary>
        private ItemViewModel ClosestParent(ItemViewModel current, string containerId)
        {
            if (current.Id.AreIdsEqual(containerId))
            {
                return current;
            }

            var parent = current.Parent;

            if (parent == null)
                return null;

            if (!parent.Id.AreIdsEqual(containerId))
                return ClosestParent(parent, containerId);

            return parent;
        }

        /// <summary>
        /// Root nodes are added in this order: suggested locations (only with an email address),
        /// home, recent documents (when enabled), recent locations, then local browser. A fresh
        /// cancellation source is created for the load on each call.
        /// </summary>
        public void LoadNavigationItems(LocationNavigationSettings location, string navigationCabinetId = null, List<string> navigationPath = null, bool checkCabinetsWithoutWorkspaces = false, bool ignoreLocationIfPathPresents = false)
        {
            ClearTreeView();

            ItemsLoadingCancellationToken = new CancellationTokenSource().DisposeWith(this);

            var isPathPresent = !navigationPath.NullCheck(x => x.Any(), false);

            if (!string.IsNullOrEmpty(SuggestedLocationsLoadingData?.EmailAddress))
            {
                suggestiveRecentLocationsItemViewModel = ViewModelFactory.CreateSuggestiveRecentLocationsItemViewModel(SuggestedLocationsLoadingData.EmailAddress).DisposeWith(this);
                ModifyItemsCollection(() => Items.Add(suggestiveRecentLocationsItemViewModel));
            }

            homeItemViewModel = ViewModelFactory.CreateHomeItemViewModel().DisposeWith(this);
            ModifyItemsCollection(() => Items.Add(homeItemViewModel));

            if (ShowRecentDocuments)
            {
                var showRecentDocs = isPathPresent && location == LocationNavigationSettings.FolderPath;

                recentDocumentsItemViewModel = ViewModelFactory.CreateRecentDocumentsItemViewModel(this, showRecentDocs)
                    .DisposeWith(this);
                ModifyItemsCollection(() => Items.Add(recentDocumentsItemViewModel));
            }

            recentLocationItemViewModel = ViewModelFactory.CreateRecentLocationsItemViewModel().DisposeWith(this);
            recentLocationItemViewModel.CabinetsToShow = CabinetsToShow;
            ModifyItemsCollection(() => Items.Add(recentLocationItemViewModel));

            // Both the view model's flag and the environment must allow the local computer node.
            if (ShowBrowseLocal && environmentHelper.ShowComputerOption)
            {
                var localBrowserItem = ViewModelFactory.CreateLocalBrowserItemViewModel();
                ModifyItemsCollection(() => Items.Add(localBrowserItem));
            }

            var navigatingInfoParams = new NavigatingInfoParams()
            {
                Location = location,
                Path = navigationPath,
                IgnoreLocationIfPathPresents = ignoreLocationIfPathPresents,
            };

            // Cabinet id and the check-without-workspaces flag are forwarded only for
            // cabinet-related locations; otherwise they keep their defaults.
            if (isPathPresent && location.IsCabinetRelated())
            {
                navigatingInfoParams.NavigationCabinetId = navigationCabinetId;
                navigatingInfoParams.CheckCabinetsWithoutWorkspaces = checkCabinetsWithoutWorkspaces;
            }

            // Loading itself runs through the base loadRepositories command with the navigation
            // parameters and token built above.
            loadRepositories.Execute(new ItemsLoadingProcessInfo()
            {
                NavigatingInfoParams = navigatingInfoParams,
                CancellationToken = ItemsLoadingCancellationToken?.Token ?? default
            });
        }

        /// <summary>
        /// The last path element is the target id. An ancestor match selects it without loading;
        /// otherwise LoadPath loads the full path by container id.
        /// </summary>
        public void Navigate(List<string> path)
        {
            var containerId = path.LastOrDefault();
            if (!NavigateToClosestParent(containerId))
            {
                var navigatingInfoParams = new NavigatingInfoParams()
                {
                    Path = path,
                    Location = LocationNavigationSettings.ContainerId
                };

                LoadPath.Execute(new ItemsLoadingProcessInfo()
                {
                    NavigatingInfoParams = navigatingInfoParams,
                    CancellationToken = ItemsLoadingCancellationToken?.Token ?? default
                });
            }
        }

        public void Navigate(List<NdPathItem> path)
        {
            if (path != null && path.Any())
            {
                // A synthetic cabinet entry with Id "RecentWorkspaces" is inserted before the
                // first RecentWorkspaces item, and the caller's list is modified. Example: [X, RW,
                // W] becomes [X, RecentWorkspaces cabinet, RW, W] before the Ids are projected.
                var recentWorkspacesIndex = path.FindIndex(pathItem => pathItem.Type == StorageItemType.RecentWorkspaces);
                if (recentWorkspacesIndex >= 0)
                {
                    path.Insert(
                        recentWorkspacesIndex,
                        new NdPathItem
                        {
                            Id = "RecentWorkspaces",
                            Type = StorageItemType.Cabinet
                        });
                }

                Navigate(path
                    .Select(pathItem => pathItem.Id)
                    .ToList());
            }
        }

        /// <summary>
        /// Collects PopulatedDirectory and its ancestors, then reverses them so the root comes
        /// first. Example: C under B under A gives [A, B, C]; the list is empty when nothing is
        /// populated.
        /// </summary>
        public List<ItemViewModel> GetContainerFullPath()
        {
            var list = new List<ItemViewModel>();
            for (var parent = PopulatedDirectory; parent != null; parent = parent.Parent)
            {
                list.Add(parent);
            }
            list.Reverse();
            return list;
        }

        /// <summary>
        /// Goes through the property, so every PopulatedDirectory subscriber reacts, including the
        /// add-workspace handler.
        /// </summary>
        public override void SetNavigatedDirectory(ItemViewModel directory)
        {
            PopulatedDirectory = directory;
        }

        /// <summary>
        /// Whether to show Browse Local node or not
        /// </summary>
        public bool ShowBrowseLocal
        {
            get { return showBrowseLocal; }
            // The flag is read only by LoadNavigationItems, so a change shows on the next load.
            set { this.RaiseAndSetIfChanged(ref showBrowseLocal, value); }
        }

        /// <summary>
        /// Raised when IsTreeFocused set to true / false
        /// </summary>
        public bool IsTreeFocused
        {
            get { return isTreeFocused; }
            // Only this class changes focus state. It is set to true by SetFocusOnTree, refresh
            // callbacks and the add-workspace flow, and to false by LostFocusCommand.
            private set { this.RaiseAndSetIfChanged(ref isTreeFocused, value); }
        }

        public EntryNameViewModel ActiveNameEditorViewModel
        {
            get { return activeNameEditorViewModel; }
            // Set from the edit-mode subscription of the current context-menu target;
            // RaiseAndSetIfChanged notifies only on an actual change.
            set { this.RaiseAndSetIfChanged(ref activeNameEditorViewModel, value); }
        }

        public void SetFocusOnTree()
        {
            IsTreeFocused = true;
        }

        /// <summary>
        /// Read when loading; a non-empty EmailAddress adds the suggested-locations node at the
        /// top.
        /// </summary>
        public SuggestedLocationsLoadingData SuggestedLocationsLoadingData { get; set; }

        public bool ShowRecentDocuments { get; set; }

        public IReactiveCommand<object> NavigateToParent { get; private set; }

        public IReactiveCommand<object> LostFocusCommand { get; private set; }

        public IReactiveCommand<object> ItemContextMenuOpening { get; private set; }

        public IReactiveCommand<object> ContainerRenamedCommand { get; private set; }
    }
}

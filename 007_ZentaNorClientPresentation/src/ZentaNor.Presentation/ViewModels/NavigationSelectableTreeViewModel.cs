/*
 * Drives a navigation tree whose items carry check boxes. CheckedItems holds the chosen storage
 * locations, and each add or remove is reported through AddLocationCommand or
 * RemoveLocationCommand. Mouse clicks, double clicks, Space and Enter all lead to
 * PopulateDirectoryCommand or InvertDirectoryCheckState, and both of those set
 * HighlightedDirectory. A single click toggles the check only after a short delay, so that
 * PopulateAndChangeExpandedStat run on the same item within that delay can cancel it.
 * LoadNavigationItems rebuilds the top-level nodes and starts loading; when it gets an
 * auto-navigable suggested location, the node populated once loading reports is checked. Checked
 * items are matched by id, and GetLocationsToSave returns one model per id.
 */
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Extensions;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.FlatTree;
using ZentaNor.Client.Presentation.ViewModels.ItemContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using LocationNavigationSettings = ZentaNor.Client.Common.Contracts.Enums.LocationNavigationSettings;

namespace ZentaNor.Client.Presentation.ViewModels
{
	public class NavigationSelectableTreeViewModel : BaseNavigationTreeViewModel
	{
		/// <summary>
		/// Upper bound in milliseconds on the single-click delay. With a system double-click time
		/// of 500 the wait is 300; with 200 it is 200.
		/// </summary>
		private const int MAX_DOUBLE_CLICK_WAIT_TIMEOUT = 300;

		private ObservableCollection<ItemViewModel> checkedItemViewModelList;

		private IList<StorageItemType> notShownContainers;

		private readonly IViewItemVisibilityHelper viewItemVisibilityHelper;

		/// <summary>
		/// Set by LoadNavigationItems from the suggested location; read on each LoadFinished
		/// executing-state change.
		/// </summary>
		private bool checkPopulatedDirectoryAfterLoading = false;

		private bool isTreeFocused;

		public NavigationSelectableTreeViewModel(IInjectionContainer container, INdFileExplorerAdapter adapter, ViewModelFactory viewModelFactory, IDialogFactory dialogFactory, IExceptionLogger exceptionLogger, IScheduler asyncSchedulerInstance, IViewItemVisibilityHelper viewItemVisibilityHelper, IItemContentProvider<ItemViewModel> itemContnetProvider,
			ICabinetManagementAdapter cabinetManagementAdapter) :
			base(container, adapter, viewModelFactory, dialogFactory, exceptionLogger, asyncSchedulerInstance, itemContnetProvider, cabinetManagementAdapter)
		{
			this.viewItemVisibilityHelper = viewItemVisibilityHelper;

			CheckedItems = new ObservableCollection<ItemViewModel>();

			AddLocationCommand = ReactiveCommand.Create();

			RemoveLocationCommand = ReactiveCommand.Create();

			// Fires on every IsExecuting change, both start and end. Contains compares entries,
			// not ids, so the populated node is added only if that exact entry is absent. The true
			// flag marks the add as coming from auto-navigation, unlike the false sent by
			// OnChecked.
			LoadFinished.IsExecuting.SubscribeSafe(_ =>
			{
				if ((checkPopulatedDirectoryAfterLoading) && (PopulatedDirectory != null) && (!CheckedItems.Contains(PopulatedDirectory)))
				{
					CheckedItems.Add(PopulatedDirectory);
					AddLocationCommand.Execute(Tuple.Create(PopulatedDirectory, true));
				}
			}, exceptionLogger)
				.DisposeWith(this);

			// Clears the focus flag that the RefreshContent callbacks below set back to true.
			LostFocusCommand = ReactiveCommand.Create()
				.OnExecuteCompleted(_ => { IsTreeFocused = false; });

			PopulateDirectoryCommand = ReactiveCommand.Create()
			   .OnExecuteCompleted(populatedDirectory =>
			   {
				   (populatedDirectory as NavigationUnavailableItemViewModel)?.RefreshContent(() => IsTreeFocused = true);
			   });

			EnterCommand = ReactiveCommand.Create()
				.DisposeWith(this);

			SpaceCommand = ReactiveCommand.Create()
				.DisposeWith(this);

			// Space and Enter share one handler. An unavailable node is refreshed and the tree is
			// refocused; any other item has its check toggled at once, with no click delay.
			// InvertDirectoryCheckState is read when a key arrives, so assigning it below this
			// subscription still works.
			SpaceCommand.Merge(EnterCommand)
				.Subscribe(populatedDirectory =>
				{
					if (populatedDirectory is NavigationUnavailableItemViewModel navigationUnavailable)
					{
						navigationUnavailable.RefreshContent(() => IsTreeFocused = true);
					}
					else if (populatedDirectory is ItemViewModel)
					{
						InvertDirectoryCheckState.Execute(populatedDirectory);
					}
				});

			InvertDirectoryCheckState = ReactiveCommand.Create();

			// Both paths update HighlightedDirectory first. Only an add-favorite-workspace
			// placeholder then opens the add-workspace dialog instead of acting as a location.
			PopulateDirectoryCommand.Merge(InvertDirectoryCheckState)
				.Do(directory => HighlightedDirectory = (ItemViewModel)directory)
				.Where(directory => directory is AddFavoriteWorkspaceItemViewModel)
				.SubscribeSafe(directory => InvokeAddWorkspaceSelector((AddFavoriteWorkspaceItemViewModel)directory), exceptionLogger)
				.DisposeWith(this);

			// Explicit inversions (keys, NavigateToWorkspace) toggle the check on the UI
			// scheduler.
			InvertDirectoryCheckState
				.SubscribeUISafe(item => CheckUncheckOnItemClick((ItemViewModel)item), exceptionLogger)
				.DisposeWith(this);

			// Flips the expansion of the passed item when run. Running it with the same directory
			// as a pending click also cancels that click's delayed toggle.
			PopulateAndChangeExpandedStat = ReactiveCommand.Create()
			  .OnExecuteCompleted(o =>
			  {
				  var itemViewModel = (ItemViewModel)o;
				  itemViewModel.IsExpanded = !itemViewModel.IsExpanded;
			  });

			// Each populate starts a timer of min(300, system double-click time). If
			// PopulateAndChangeExpandedStat fires for the same directory first, the timer is
			// dropped; otherwise the item's check is toggled when it elapses.
			PopulateDirectoryCommand
				.SelectMany(directory => Observable
					.Timer(TimeSpan.FromMilliseconds(Math.Min(MAX_DOUBLE_CLICK_WAIT_TIMEOUT, NativeMethods.GetDoubleClickTime())))
					.TakeUntil(PopulateAndChangeExpandedStat.Where(d => d == directory)).Select(_ => (ItemViewModel)directory))
				.SubscribeUISafe(CheckUncheckOnItemClick, exceptionLogger)
				.DisposeWith(this);

			MouseClick
				.SubscribeSafe(PopulateDirectoryCommand.Execute, exceptionLogger)
				.DisposeWith(this);

			// A double click flips expansion only for items showing an expander, then populates
			// again. That populate starts its own delayed toggle, even when the item is null or
			// not an ItemViewModel.
			MouseDoubleClick
				.SubscribeSafe(
					_object =>
					{
						var viewModel = _object as ItemViewModel;
						if (viewModel != null && viewModel.IsExpanderVisible)
						{
							viewModel.IsExpanded = !viewModel.IsExpanded;
						}

						PopulateDirectoryCommand.Execute(viewModel);
					},
					exceptionLogger)
				.DisposeWith(this);
		}

		/// <summary>
		/// Starts the load with a fresh cancellation source. The suggestive node is added only when
		/// an email is given; home and recent nodes are always added, in that order.
		/// </summary>
		public void LoadNavigationItems(LocationNavigationSettings location, string emailAddressForSuggestiveLocations, string workspacesNavigationCabinetId = null, RecentLocationStorageInfo initialSuggestiveLocation = null)
		{
			var autoNavigation = initialSuggestiveLocation?.CanBeUsedForAutoNavigation ?? false;
			checkPopulatedDirectoryAfterLoading = autoNavigation;

			ClearTreeView();

			ItemsLoadingCancellationToken = new CancellationTokenSource()
				.DisposeWith(this);

			if (!string.IsNullOrWhiteSpace(emailAddressForSuggestiveLocations))
			{
				suggestiveRecentLocationsItemViewModel = ViewModelFactory.CreateSuggestiveRecentLocationsItemViewModel(emailAddressForSuggestiveLocations)
					.DisposeWith(this);

				ModifyItemsCollection(() => Items.Add(suggestiveRecentLocationsItemViewModel));
			}

			homeItemViewModel = ViewModelFactory.CreateHomeItemViewModel()
				.DisposeWith(this);

			ModifyItemsCollection(() => Items.Add(homeItemViewModel));

			recentLocationItemViewModel = ViewModelFactory.CreateRecentLocationsItemViewModel()
				.DisposeWith(this);

			ModifyItemsCollection(() => Items.Add(recentLocationItemViewModel));

			NavigatingInfoParams navigatingInfoParams = new NavigatingInfoParams()
			{
				Location = location,
			};

			// Auto-navigation overrides the requested location. Without a stored tree path, the
			// path is built as the SuggestedLocations root followed by the item id. The cabinet id
			// is used only when not auto-navigating and the location is cabinet related.
			if (autoNavigation)
			{
				navigatingInfoParams.Location = LocationNavigationSettings.SuggestedLocations;
				navigatingInfoParams.Path = initialSuggestiveLocation.TreeViewNavigationPath ?? new List<string>()
				{
					"SuggestedLocations",
					initialSuggestiveLocation.StorageItemInfo.Id
				};
				navigatingInfoParams.CheckSelectedNode = true;
			}
			else if (location.IsCabinetRelated())
			{
				navigatingInfoParams.NavigationCabinetId = workspacesNavigationCabinetId;
			}

			loadRepositories.Execute(new ItemsLoadingProcessInfo()
			{
				NavigatingInfoParams = navigatingInfoParams,
				CancellationToken = ItemsLoadingCancellationToken?.Token ?? default(CancellationToken)
			});
		}

		/// <summary>
		/// Nothing toggles unless the visibility helper reports a visible checkbox for the item
		/// given NotShownContainers. An id match unchecks every entry with that id. The property
		/// change is raised in every case, because OnChecked adds in place without replacing the
		/// collection.
		/// </summary>
		private void CheckUncheckOnItemClick(ItemViewModel currentViewModel)
		{
			if (currentViewModel != null && viewItemVisibilityHelper.IsCheckboxVisible(new object[] { currentViewModel, NotShownContainers }))
			{
				if (CheckedItems.FirstOrDefault(x => x.Id.AreIdsEqual(currentViewModel.Id)) == null)
				{
					OnChecked(currentViewModel);
				}
				else
				{
					UncheckItems(currentViewModel.Id);
				}
			}

			this.RaisePropertyChanged(viewMode => viewMode.CheckedItems);
		}

		/// <summary>
		/// One StorageItemInfo per distinct Model.Id, keeping the first checked. For entries with
		/// ids A, B, A this yields two locations.
		/// </summary>
		public List<StorageItemInfo> GetLocationsToSave()
		{
			return GetUniqueCheckedItems().ToList();
		}

		public int GetLocationsCount()
		{
			return GetUniqueCheckedItems().Count();
		}

		/// <summary>
		/// RemoveLocationCommand runs even when no entry matched. CheckedItems is then replaced
		/// with a new collection rather than edited, which raises a change for the property itself.
		/// Returns the removed entries.
		/// </summary>
		public List<ItemViewModel> UncheckItems(string locationId)
		{
			var removedItems = CheckedItems.Where(i => i.Id.AreIdsEqual(locationId)).ToList();

			var lastCheckedItems = CheckedItems.ToList();
			removedItems.ForEach(i => lastCheckedItems.Remove(i));

			RemoveLocationCommand.Execute(locationId);

			CheckedItems = new ObservableCollection<ItemViewModel>(lastCheckedItems);

			return removedItems;
		}

		/// <summary>
		/// The base class follows HighlightedDirectory as the navigated directory.
		/// SetNavigatedDirectory instead writes PopulatedDirectory.
		/// </summary>
		protected override IObservable<ItemViewModel> GetNavigatedDirectoryObservable()
		{
			return this
			   .WhenAnyValue(vm => vm.HighlightedDirectory);
		}

		public override ItemViewModel GetCurrentNavigatedDirectory()
		{
			return HighlightedDirectory;
		}

		public override void SetNavigatedDirectory(ItemViewModel directory)
		{
			PopulatedDirectory = directory;
		}

		/// <summary>
		/// A workspace reached by navigation is checked through InvertDirectoryCheckState if no
		/// checked entry shares its id. An already checked workspace is left checked.
		/// </summary>
		protected override async Task<ItemViewModel> NavigateToWorkspace(string repositoryId, string cabinetId, string workspaceId, bool selectTargetItem = true)
		{
			var workspace = await base.NavigateToWorkspace(repositoryId, cabinetId, workspaceId, selectTargetItem);
			if (!CheckedItems.Any(checkedItem => checkedItem.Id.AreIdsEqual(workspace.Id)))
			{
				InvertDirectoryCheckState.Execute(workspace);
			}

			return workspace;
		}

		public IReactiveCommand<object> LostFocusCommand { get; set; }

		public IReactiveCommand<object> AddLocationCommand { get; set; }

		public IReactiveCommand<object> RemoveLocationCommand { get; set; }

		public IReactiveCommand<object> InvertDirectoryCheckState { get; private set; }

		public IReactiveCommand<object> SpaceCommand { get; private set; }

		public IReactiveCommand<object> EnterCommand { get; }

		/// <summary>
		/// The setter raises change notification, so bindings follow the instance that UncheckItems
		/// swaps in.
		/// </summary>
		public ObservableCollection<ItemViewModel> CheckedItems
		{
			get { return checkedItemViewModelList; }
			set { this.RaiseAndSetIfChanged(ref checkedItemViewModelList, value); }
		}

		public bool IsTreeFocused
		{
			get { return isTreeFocused; }
			private set { this.RaiseAndSetIfChanged(ref isTreeFocused, value); }
		}

		public IList<StorageItemType> NotShownContainers
		{
			get { return notShownContainers; }
			set { this.RaiseAndSetIfChanged(ref notShownContainers, value); }
		}

		/// <summary>
		/// GroupBy uses the default equality of Model.Id, not AreIdsEqual.
		/// </summary>
		private IEnumerable<StorageItemInfo> GetUniqueCheckedItems()
		{
			return CheckedItems
				.Select(i => i.Model)
				.GroupBy(m => m.Id)
				.Select(g => g.First());
		}

		/// <summary>
		/// Path loading for this tree goes through the LoadPath command.
		/// </summary>
		protected override void ExecuteLoadPath(ItemsLoadingProcessInfo itemsLoadingProcessInfo)
		{
			LoadPath.Execute(itemsLoadingProcessInfo);
		}

		/// <summary>
		/// Ignores an id already present. Otherwise adds the item and reports it with the false
		/// flag, meaning a user check rather than auto-navigation.
		/// </summary>
		private void OnChecked(ItemViewModel viewModel)
		{
			if (CheckedItems.Any(i => i.Id.AreIdsEqual(viewModel.Id)))
			{
				return;
			}

			CheckedItems.Add(viewModel);

			if (CheckedItems.Count(i => i.Id.AreIdsEqual(viewModel.Id)) == 1)
			{
				AddLocationCommand.Execute(Tuple.Create(viewModel, false));
			}
		}

		/// <summary>
		/// Stops the placeholder from selecting its parent on removal, then shows the dialog for
		/// the parent cabinet. Only on a true result does it reload the parent's children, then
		/// select the added item by id if the reload contains it.
		/// </summary>
		private async Task InvokeAddWorkspaceSelector(AddFavoriteWorkspaceItemViewModel currentViewModel)
		{
			currentViewModel.SelectParentOnRemove = false;
			var cabinet = currentViewModel.GetParentCabinet();
			var viewModel = ViewModelFactory.CreateAddWorkspaceViewModel(cabinet.Model);
			var result = DialogFactory.ShowDialog<AddWorkspaceWindow>(viewModel);
			if (result.HasValue && result.Value)
			{
				var parent = currentViewModel.Parent;
				await LoadItemContent(parent, ItemsLoadingCancellationToken?.Token ?? default);

				var addedVm = parent.Children.FirstOrDefault(x => x.Id.AreIdsEqual(viewModel.AddedItem?.Id));
				if (addedVm != null)
				{
					PopulatedDirectory = addedVm;
				}
			}
		}

		/// <summary>
		/// True only for key event args whose key is Space or Return.
		/// </summary>
		private bool SpaceOrEnterPressed(object args)
		{
			var kargs = args as System.Windows.Input.KeyEventArgs;
			return (kargs != null) && ((kargs.Key == Key.Space) || (kargs.Key == Key.Return));
		}
	}
}

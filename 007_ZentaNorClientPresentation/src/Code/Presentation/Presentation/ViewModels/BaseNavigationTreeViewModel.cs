/*
 * Base view model for a navigation tree of repositories, cabinets, workspaces and folders, shown
 * as a flat tree of ItemViewModel nodes. Repository lists come from the adapter, are filtered and
 * wrapped in view models, and then a path of ids is walked from the top level down. Each level's
 * children are loaded on demand through LoadItemContent, which lets concurrent requests for the
 * same node share one in-flight task. Expand, collapse and navigation all use that loader. When a
 * repository's children first load, its workspace cabinets are expanded too, and any step that
 * sets the populated or highlighted directory waits for that to finish. Add-folder permission
 * checks and ClearTreeView, which resets all of this shared state, complete the class.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Helpers;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
  public abstract partial class BaseNavigationTreeViewModel : FlatTree.FlatTreeViewModel<ItemViewModel>
  {
    private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
    private readonly ViewModelFactory viewModelFactory;
    private readonly IDialogFactory dialogFactory;
    private readonly IInjectionContainer container;
    private readonly IScheduler asyncSchedulerInstance;
    private readonly ICabinetManagementAdapter cabinetManagementAdapter;
    /// <summary>
    /// Loads a node's children; LoadItemContent passes it the node, the ignored item types, an
    /// operation id and the cancellation token.
    /// </summary>
    protected readonly IItemContentProvider<ItemViewModel> itemContentProvider;
    /// <summary>
    /// Backing fields for the add-folder state, the node collection and the flag that any
    /// repository holds a cabinet with workspaces.
    /// </summary>
    private bool isAddFolderCalculating;
    private string addFolderTooltip;
    private CompositeCollection nodes;
    private bool existCabinetsWithWorkspaces;

    /// <summary>
    /// Command that reloads the repository list; the refresh action of the navigation-unavailable
    /// placeholder runs it again with the same loading info.
    /// </summary>
    protected IReactiveCommand loadRepositories;
    /// <summary>
    /// Repository-level view models. RepositoriesProcessResult fills it, the navigation-unavailable
    /// placeholder may sit at its front, and the navigation helpers search it by id.
    /// </summary>
    protected readonly SynchronizedObservableCollection<ItemViewModel> repositoryViewModels;
    protected ItemViewModel highlightedDirectory;
    protected ItemViewModel populatedDirectory;
    protected ItemViewModel navigationTarget;
    private object populatedDirectoryPath;
    protected HomeItemViewModel homeItemViewModel;
    protected RecentLocationsItemViewModel recentLocationItemViewModel;
    protected ItemViewModel recentDocumentsItemViewModel;
    protected ItemViewModel suggestiveRecentLocationsItemViewModel;
    /// <summary>
    /// Placeholder node shown while repositories load; SetRepositoriesLoading creates it and later
    /// removes and disposes it.
    /// </summary>
    private WaitItemViewModel waitItemViewModel;
    /// <summary>
    /// Registration made by RegisterUserErrorHandler; it stays null until then, and
    /// UnregisterUserErrorHandler disposes it and resets it to null.
    /// </summary>
    private IDisposable userErrorHandler;
    /// <summary>
    /// Loads still in progress, keyed by node, so a second request for the same node gets the same
    /// task; each entry is removed when its continuation runs.
    /// </summary>
    private readonly ConcurrentDictionary<ItemViewModel, Task<IEnumerable<ItemViewModel>>> loadingTasks =
      new ConcurrentDictionary<ItemViewModel, Task<IEnumerable<ItemViewModel>>>();
    /// <summary>
    /// Item types under which CheckLocationAndPermissions treats a directory as a valid container
    /// for a new folder.
    /// </summary>
    private readonly StorageItemType[] appropriateContainersForNewFolder =
      { StorageItemType.Repository, StorageItemType.Cabinet, StorageItemType.Folder, StorageItemType.Workspace };

    /// <summary>
    /// Non-null only while SetCabinetWithWorkspacesExpanded is waiting for workspace cabinets to
    /// load. Callers subscribe to it to delay setting the populated or highlighted directory until
    /// every such cabinet has its children, and it is reset to null when the wait completes or
    /// errors.
    /// </summary>
    public IObservable<IObservedChange<ItemViewModel, bool>[]> cabinetWithWorkspacesExpanded;
    private bool cabinetsWithWorkspacesExpanded;
    private Task<IObservedChange<ItemViewModel, bool>[]> cabinetWithWorkspacesExpandedTask;
    /// <summary>
    /// Restricts which repositories are shown by RepositoryId; when it is null or empty, every
    /// repository is kept.
    /// </summary>
    public List<CabinetDisplaySettings> CabinetsToShow { get; set; }
    private bool focusOnInitialNavigation;

    public abstract void SetNavigatedDirectory(ItemViewModel directory);
    protected abstract IObservable<ItemViewModel> GetNavigatedDirectoryObservable();
    public abstract ItemViewModel GetCurrentNavigatedDirectory();

    /// <summary>
    /// Recursively expands a node and its whole subtree. Nodes whose children are already loaded
    /// are expanded at once and recursion continues over them. Other nodes are loaded first, and
    /// recursion runs in the continuation. The token stops both the recursion and the final expand.
    /// </summary>
    protected override void OnExpandSubfoldersInternal(object obj, CancellationToken token)
    {
      var viewModel = obj as ItemViewModel;
      if (viewModel == null
        || token.IsCancellationRequested)
      {
        return;
      }

      if (viewModel.IsExpanderVisible)
      {
        // Children are already present, so there is no need to wait for a load before descending.
        if (viewModel.WasChildrenListExpanded)
        {
          viewModel.IsExpanded = true;
          foreach (var child in viewModel.Children.TakeWhile(_ => !token.IsCancellationRequested))
          {
            OnExpandSubfolders(child, token);
          }
        }
        else
        {
          var itemContentTask = this.LoadItemContent(viewModel, token, i => viewModel.WasChildrenListExpanded = true);
          itemContentTask.ConfigureAwait(false);
          // The continuation receives the token, so a cancelled walk skips it; a cancelled load
          // skips the children but may still expand the node.
          itemContentTask.ContinueWith(
            (t) =>
            {
              if (!t.IsCanceled)
              {
                foreach (var child in t.Result.TakeWhile(_ => !token.IsCancellationRequested))
                {
                  OnExpandSubfolders(child, token);
                }
              }

              if (!token.IsCancellationRequested)
              {
                viewModel.IsExpanded = true;
              }
            },
            token);
        }
      }
    }

    /// <summary>
    /// Nodes flagged ReloadOnExpand drop their children when collapsed and clear
    /// WasChildrenListExpanded, so the next expand fetches fresh content. A node that has already
    /// been re-expanded is left alone.
    /// </summary>
    protected override void OnItemCollapsedInternal(object obj)
    {
      var itemViewModel = obj as ItemViewModel;
      if (itemViewModel == null || itemViewModel.IsExpanded || !itemViewModel.ReloadOnExpand)
      {
        return;
      }

      itemViewModel.Children.Clear();
      itemViewModel.WasChildrenListExpanded = false;
    }

    protected override void OnItemExpandedInternal(object obj, CancellationToken cancellationToken)
    {
      if (!(obj is ItemViewModel itemViewModel))
      {
        return;
      }

      // A node showing an inline error retries through that error item instead of starting a
      // normal load.
      var itemError = itemViewModel.Children.ToListSafe().OfType<IInlineErrorItem>().FirstOrDefault();
      if (itemError != null)
      {
        itemError.RefreshContent(null);
        return;
      }

      if (itemViewModel.ReloadOnExpand)
      {
        // For reload-on-expand nodes the wait item is added before the load starts, so a
        // placeholder shows while fresh children arrive.
        itemViewModel.AddWaitItem();
      }

      // A load is needed only when the node holds a dummy child or a search node; otherwise its
      // real children are already present and it is just marked as expanded.
      if (itemViewModel.OnlyDummyChildOrSearchViewModel())
      {
        LoadItemContent(itemViewModel, cancellationToken, i => i.WasChildrenListExpanded = true);
      }
      else
      {
        itemViewModel.WasChildrenListExpanded = true;
      }

      // Runs straight after the load is started, without waiting for it to finish.
      LoadFinished.Execute(null);
    }

    /// <summary>
    /// Handles changes to the repository list while every entry is a repository or cabinet node and
    /// no cabinet with workspaces has been found yet. Each new item is checked on
    /// asyncSchedulerInstance, the result is ORed into ExistCabinetsWithWorkspaces on the UI
    /// thread, and the item is inserted into Items. Items are inserted only on this path.
    /// Exceptions are logged, not rethrown.
    /// </summary>
    private void RepositoryViewModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      try
      {
        if (!repositoryViewModels.Any())
        {
          return;
        }

        if (repositoryViewModels.All(repositoryItem => repositoryItem is RepositoryItemViewModel
          || repositoryItem is CabinetItemViewModel)
          &&
          !ExistCabinetsWithWorkspaces)
        {
          foreach (var repo in e.NewItems.OfType<ItemViewModel>().DisposeWith(this))
          {
            Observable.Start(() => CabinetWithWorkspacesExists(repo), asyncSchedulerInstance)
                .SubscribeUISafe(flag =>
                                 {
                                   ExistCabinetsWithWorkspaces |= flag;
                                 },
                                 exceptionLogger)
                .DisposeWith(this);
            InsertRepositoryItem(repo);
          }
        }
      }
      catch (Exception ex)
      {
        exceptionLogger.Log(ex, true, false);
      }
    }

    /// <summary>
    /// Fetches a repository's cabinets and decides whether workspaces apply to this user.
    /// Non-external users need a cabinet of type CabinetWithWorkspaces. External users need any
    /// cabinet listed in their membership whose collaboration space is disabled or that grants
    /// external access to workspaces. false is passed to NullCheck as the fallback.
    /// </summary>
    private bool CabinetWithWorkspacesExists(ItemViewModel repo)
    {
      return Adapter.GetDirectories(repo.Model).ToResult().NullCheck(
        cabinets =>
        {
          var repositoryInformation = Adapter.GetMembership().Result?.Repositories?
            .FirstOrDefault(repository => repository.Guid.AreIdsEqual(repo.Id));

          if (repositoryInformation?.UserType != UserType.External)
          {
            return cabinets.Any(cab => cab.ItemType == StorageItemType.CabinetWithWorkspaces);
          }

          return cabinets.Any(
            cab =>
            {
              // Cabinets missing from the membership data count as not accessible to the external
              // user.
              var cabinetInformation = repositoryInformation.Cabinets.FirstOrDefault(cabinet => cabinet.Guid.Equals(cab.Id));
              if (cabinetInformation == null)
              {
                return false;
              }

              return !cabinetInformation.IsCollaborationSpaceEnabled
                || cabinetInformation.IsExternalHasAccessToWorkspaces.GetValueOrDefault();
            });
        },
        false);
    }

    /// <summary>
    /// Keeps a local-browser node at the end of the list. With Items = [Home, RepoA, LocalBrowser],
    /// Count is 3, so the new item goes to index 2, giving [Home, RepoA, New, LocalBrowser]. This
    /// assumes the local-browser node is the last item.
    /// </summary>
    private void InsertRepositoryItem(ItemViewModel item)
    {
      if (Items.Any(i => i is LocalBrowserItemViewModel))
      {
        ModifyItemsCollection(() => { Items.Insert(Items.Count - 1, item); });
      }
      else
      {
        ModifyItemsCollection(() => { Items.Add(item); });
      }
    }

    /// <summary>
    /// Shows the modal select-workspace dialog seeded with the current repositories and directory.
    /// Only on a true result does it navigate to the added workspace and signal LoadFinished. The
    /// dialog view model is disposed after the navigation completes.
    /// </summary>
    private async void OnOpenSelectWorkspaceWindow()
    {
      using (var selectWorkspaceViewModel = container.Resolve<SelectWorkspaceViewModel>())
      {
        selectWorkspaceViewModel.InitializeViewModel(repositoryViewModels.ToList(), GetCurrentNavigatedDirectory(), false, true);

        var dialogResult = dialogFactory.ShowDialog<AddWorkspaceWindow>(selectWorkspaceViewModel);
        if (dialogResult == true)
        {
          var workspaceId = selectWorkspaceViewModel.AddedItem?.Id;
          await NavigateToWorkspace(selectWorkspaceViewModel.WorkspaceRepositoryId, selectWorkspaceViewModel.WorkspaceCabinetId, workspaceId, true);
          LoadFinished.Execute(null);
        }
      }
    }

    /// <summary>
    /// Finds the repository and cabinet by id, falling back to the first of each when an id does
    /// not match. It loads the repository's children if they were never loaded and starts the
    /// workspace-cabinet wait. Then it optionally highlights the cabinet and loads its content. It
    /// returns null only when there are no repositories.
    /// </summary>
    protected async Task<ItemViewModel> NavigateToCabinet(
      string repositoryId,
      string cabinetId,
      bool highlightCabinet = true,
      bool loadCabinetContent = true)
    {
      var repository = repositoryViewModels.FirstOrDefault(r => r.Id.AreIdsEqual(repositoryId))
        ?? repositoryViewModels.FirstOrDefault();
      if (repository == null)
      {
        return null;
      }

      IEnumerable<ItemViewModel> repositoryCabinets = repository.Children;
      repository.IsExpanded = true;

      // On the first load the children are marked as expanded, and the cabinets with workspaces
      // under this repository are expanded as well.
      if (!repository.WasChildrenListExpanded)
      {
        repositoryCabinets = await LoadItemContent(
                               repository,
                               ItemsLoadingCancellationToken?.Token ?? default,
                               item => item.WasChildrenListExpanded = true);

        await SetCabinetWithWorkspacesExpanded(repository, ItemsLoadingCancellationToken?.Token ?? default);
      }

      var cabinet = repositoryCabinets.FirstOrDefault(c => c.Id.AreIdsEqual(cabinetId))
        ?? repositoryCabinets.FirstOrDefault();
      if (cabinet != null)
      {
        if (highlightCabinet)
        {
          // A pending workspace-cabinet wait delays highlighting until that wait completes, so a
          // later load cannot override the selection.
          if (cabinetWithWorkspacesExpanded != null)
          {
            cabinetWithWorkspacesExpanded.SubscribeUISafe(
                                            _ =>
                                            {
                                              HighlightedDirectory = cabinet;
                                            },
                                            exceptionLogger)
                                         .DisposeWith(this);
          }
          else
          {
            HighlightedDirectory = cabinet;
          }
        }

        if (loadCabinetContent)
        {
          cabinet.IsExpanded = true;

          if (!cabinet.WasChildrenListExpanded)
          {
            await LoadItemContent(
              cabinet,
              ItemsLoadingCancellationToken?.Token ?? default);
          }
        }
      }

      return cabinet;
    }

    /// <summary>
    /// Goes to a cabinet without highlighting it, then to its RecentWorkspaces node, loads that
    /// node and makes the workspace with the given id the populated directory. It returns null when
    /// either node is missing.
    /// </summary>
    protected virtual async Task<ItemViewModel> NavigateToWorkspace(
      string repositoryId,
      string cabinetId,
      string workspaceId,
      bool selectTargetItem = true)
    {
      var navigatedItem = await NavigateToCabinet(repositoryId, cabinetId, false);
      navigatedItem = navigatedItem.Children.FirstOrDefault(i => i is RecentWorkspacesItemViewModel);

      if (navigatedItem != null)
      {
        if (!navigatedItem.IsExpanded)
        {
          navigatedItem.IsExpanded = true;
        }

        await LoadItemContent(navigatedItem, ItemsLoadingCancellationToken?.Token ?? default);

        navigatedItem = navigatedItem.Children.FirstOrDefault(i => i.Id.AreIdsEqual(workspaceId));
        if (navigatedItem != null)
        {
          PopulatedDirectory = navigatedItem;
        }
      }

      return navigatedItem;
    }

    /// <summary>
    /// Opens the add-folder dialog modally for this tree; the dialog view model is disposed once
    /// the dialog closes.
    /// </summary>
    private void OnAddNewFolder()
    {
      using (var addFolderDialogVm = container.Resolve<AddFolderDialogViewModel>())
      {
        addFolderDialogVm.Initialize(this);
        dialogFactory.ShowDialog<AddFolderDialog>(addFolderDialogVm);
      }
    }

    /// <summary>
    /// Decides whether the user may add a folder at the given location and picks the matching
    /// tooltip. A Folders grouping node is judged by its parent. Cabinets follow the top-level
    /// folder rules, workspaces need edit and share rights, and everything else needs edit rights.
    /// Exceptions are logged and leave the result false with the security tooltip.
    /// </summary>
    private bool CheckAddFolderPermission(ItemViewModel location, out string tooltip)
    {
      var hasPermissions = false;
      tooltip = Resources.AddFolderTooltipSecurity;
      try
      {
        var locationForDirectory = location is FoldersItemViewModel ? location.Parent : location;

        if (locationForDirectory.Model?.ItemType.IsCabinet() == true)
        {
          // for cabinets we check cabinet settings:
          // who can create new top level (empty) folders
          hasPermissions = HasRightsToCreateTopLevelFoldfers(locationForDirectory.Model.Id);
          // The cabinet branch always switches to the top-level security text; it is replaced by
          // the normal tooltip below when permission is granted.
          tooltip = Resources.AddTopLevelFolderTooltipSecurity;
        }
        else if (locationForDirectory.Model?.ItemType == StorageItemType.Workspace)
        {
          hasPermissions = HasRightsToCreateFolderInWorkspace(locationForDirectory.Model.Id);
        }
        else
        {
          hasPermissions = HasEditAccessForLocation(locationForDirectory);
        }

        if (hasPermissions)
        {
          tooltip = Resources.AddFolderTooltip;
        }
      }
      catch (Exception ex)
      {
        exceptionLogger.Log(ex, true, false);
      }

      return hasPermissions;
    }

    /// <summary>
    /// A cabinet whose AllowTopLevelFolderCreate setting is exactly "everyone" (compared
    /// case-sensitively) allows anyone. Otherwise the user must be a cabinet admin of that cabinet
    /// id in some repository of their membership. A failed settings or membership call yields
    /// false.
    /// </summary>
    private bool HasRightsToCreateTopLevelFoldfers(string cabinetId)
    {
      var cabinetSettings = cabinetManagementAdapter.GetCabinetSettings(cabinetId);

      if (cabinetSettings.HasResult)
      {
        if (cabinetSettings.Result.AllowTopLevelFolderCreate.Equals("everyone"))
        {
          return true;
        }

        // check if the user has this option
        var membership = ndFileExplorerAdapter.GetMembership();
        if (membership.HasResult)
        {
          return membership.Result.Repositories.Any(
            repository => repository.Cabinets.Any(
              cabinet => cabinet.Guid.Equals(cabinetId) && cabinet.AdminType.IsUserCabinetAdmin()));
        }
      }

      return false;
    }

    private bool HasEditAccessForLocation(ItemViewModel locationForDirectory)
    {
      if (locationForDirectory?.Model == null)
      {
        return false;
      }

      var result = ndFileExplorerAdapter.GetUserPermission(locationForDirectory.Model.Id);
      // Both the operation result and its payload must be present, and the payload must grant
      // Edit.
      return result.NullCheck(res => res.HasResult) && result.Result.NullCheck(res => res.Edit);
    }

    private bool HasRightsToCreateFolderInWorkspace(string id)
    {
      var result = ndFileExplorerAdapter.GetUserPermission(id);
      // Workspaces need both Edit and Share rights; a missing result or payload yields false.
      return result.NullCheck(res => res.HasResult) && result.Result.NullCheck(res => res.Edit && res.Share);
    }

    /// <summary>
    /// Returns (is a valid container, may add a folder here, tooltip). The permission check runs
    /// even for unsuitable locations so the tooltip is always set, but the second value is true
    /// only when both checks pass. For example, a Folder with edit rights gives (true, true,
    /// AddFolderTooltip).
    /// </summary>
    private Tuple<bool, bool, string> CheckLocationAndPermissions(ItemViewModel populatedDirectory)
    {
      var isAppropriateContainer = populatedDirectory != null
        && !(populatedDirectory is IInlineErrorItem)
        && populatedDirectory.Model != null
        && appropriateContainersForNewFolder.Contains(populatedDirectory.Model.ItemType);
      var hasPermissions = CheckAddFolderPermission(populatedDirectory, out var permissionTooltip);

      return Tuple.Create(isAppropriateContainer, isAppropriateContainer && hasPermissions, permissionTooltip);
    }

    /// <summary>
    /// Handles the result of a path-loading request. When no path was given, it derives one from
    /// the location setting: the server's default location fetched on a pool thread, the path of a
    /// given cabinet, or a special node's id. It then walks any resulting path from the home node
    /// over the current top-level items.
    /// </summary>
    private async void PathProcessResult(object o)
    {
      var navParams = o as ItemsLoadingProcessInfo;
      if (navParams == null)
      {
        return;
      }

      if (!navParams.NavigatingInfoParams.HasPath()) // No Path - No problem, get the navigation location.
      {
        if (navParams.NavigatingInfoParams.Location == LocationNavigationSettings.Default)
        {
          try
          {
            // The adapter call runs through Task.Run so it stays off the calling thread; a failure
            // is logged and leaves the path empty, which skips the walk below.
            var defaultNavigationLocation = await Task.Run(() => ndFileExplorerAdapter.GetDefaultNavigationLocation().ToResult());
            navParams.NavigatingInfoParams.Path = NavigationSettingsHelper.GetNavigationLocationPath(defaultNavigationLocation);
          }
          catch (Exception ex)
          {
            this.exceptionLogger.Log(ex, true, false);
          }
        }
        else if (navParams.NavigatingInfoParams.NavigationCabinetId != null)
        {
          navParams.NavigatingInfoParams.Path = GetNavigationPathForWorkspace(navParams.NavigatingInfoParams.NavigationCabinetId);
        }
        else
        {
          switch (navParams.NavigatingInfoParams.Location)
          {
            case LocationNavigationSettings.RecentLocations:
              navParams.NavigatingInfoParams.Path = new List<string> { recentLocationItemViewModel.Id };
              break;
            case LocationNavigationSettings.DiscussionRooms:
              {
                if (suggestiveRecentLocationsItemViewModel != null)
                {
                  navParams.NavigatingInfoParams.Path = new List<string> { suggestiveRecentLocationsItemViewModel.Id };
                }

                break;
              }

            case LocationNavigationSettings.PrecedentLib:
            {
              navParams.NavigatingInfoParams.Path = new List<string> { recentDocumentsItemViewModel.Id };
              break;
            }
          }
        }
      }

      if (navParams.NavigatingInfoParams.HasPath())
      {
        // WalkNavigationPath stops at once when PopulatedDirectory is set, so it is cleared before
        // a new walk starts.
        PopulatedDirectory = null;
        var navigatingInfo = new NavigatingInfo
                             {
                               ParentNode = homeItemViewModel,
                               Path = new LinkedList<string>(navParams.NavigatingInfoParams.Path).First,
                               ViewModels = GetNodesViewModels(),
                               Location = navParams.NavigatingInfoParams.Location,
                               IgnoreLocationIfPathPresents = navParams.NavigatingInfoParams.IgnoreLocationIfPathPresents
                             };

        WalkNavigationPath(navigatingInfo, navParams.CancellationToken);
      }
    }

    private List<ItemViewModel> GetNodesViewModels()
    {
      return Items.OfType<ItemViewModel>().ToList();
    }

    /// <summary>
    /// Recursively follows info.Path, matching one id per level against info.ViewModels and loading
    /// each parent's children as it descends. Example with path [repo, cabinet, folder]: repo
    /// matches at the top level and its children load; cabinet matches and its children load;
    /// folder is the last id, so it becomes the populated and highlighted directory.
    /// </summary>
    private async void WalkNavigationPath(NavigatingInfo info, CancellationToken cancellationToken)
    {
      if (PopulatedDirectory != null || cancellationToken.IsCancellationRequested)
      {
        // terminate if already populated directory was found or cancellation was requested
        return;
      }

      var id = info.Path.Value;

      var itemViewModel = info.ViewModels.SingleOrDefault(item => item.Id.AreIdsEqual(id));

      // An unmatched id is retried inside a Folders grouping node at this level. If there is none,
      // the walk stops at the last matched parent.
      if (itemViewModel == null)
      {
        var foldersViewModel = info.ViewModels.FirstOrDefault(x => x is FoldersItemViewModel);
        if (foldersViewModel != null)
        {
          info.ParentNode = foldersViewModel;
          info.ParentNode.IsExpanded = true;
          info.ViewModels = (await LoadItemContent(info.ParentNode, cancellationToken)).ToList();
          // Acts only when the node is one of the repository view models; otherwise it returns a
          // completed task.
          await SetCabinetWithWorkspacesExpanded(info.ParentNode, cancellationToken);
          WalkNavigationPath(info, cancellationToken);
        }
        else
        {
          if (cabinetWithWorkspacesExpanded != null)
          {
            cabinetWithWorkspacesExpanded.SubscribeUISafe(
              _ =>
              {
                PopulatedDirectory = info.ParentNode;
              },
              exceptionLogger).DisposeWith(this);
          }
          else
          {
            PopulatedDirectory = info.ParentNode;
          }
        }

        LoadFinished.NullCheck(i => i.Execute(null));

        return;
      }

      // Unless the path overrides the location setting, the last matched node is mapped to a child
      // according to that setting, such as a favorite or recent workspaces node.
      if (info.Path.Next == null) // it means we have reached the final step
      {
        var target = info.IgnoreLocationIfPathPresents ?
                       itemViewModel
                       : await GetNavigationPathTargetLocation(info, itemViewModel, cancellationToken);

        if (cabinetWithWorkspacesExpanded != null)
        {
          cabinetWithWorkspacesExpanded.SubscribeUISafe(
            _ =>
            {
              PopulatedDirectory = target;
              HighlightedDirectory = target;

              LoadFinished.NullCheck(i => i.Execute(null));
            },
            exceptionLogger).DisposeWith(this);
        }
        else
        {
          PopulatedDirectory = target;
          HighlightedDirectory = target;

          LoadFinished.NullCheck(i => i.Execute(null));
        }
      }
      else
      {
        info.ParentNode = itemViewModel;
        info.Path = info.Path.Next;
        info.ParentNode.IsExpanded = true;

        // Children already loaded are reused; otherwise they are loaded and the node is marked as
        // expanded.
        info.ViewModels =
          info.ParentNode.WasChildrenListExpanded ?
            info.ParentNode.Children.ToListSafe()
            : (await LoadItemContent(info.ParentNode, cancellationToken, item => item.WasChildrenListExpanded = true)).ToList();

        WalkNavigationPath(info, cancellationToken);
      }
    }

    /// <summary>
    /// Maps the location setting to the node that finally gets selected. Workspace settings descend
    /// into the matching workspaces child. RecentLocations takes the first loaded child, or the
    /// node itself when there are none. DiscussionRooms takes the first child of a
    /// suggested-locations node, which may be null.
    /// </summary>
    private async Task<ItemViewModel> GetNavigationPathTargetLocation(NavigatingInfo info, ItemViewModel viewModel, CancellationToken cancellationToken)
    {
      switch (info.Location)
      {
        case LocationNavigationSettings.FavoriteWorkspaces:
          return await this.GetWorkspaceViewModel<FavoriteWorkspacesItemViewModel>(viewModel, cancellationToken);

        case LocationNavigationSettings.MyRecentWorkspaces:
          return await this.GetWorkspaceViewModel<RecentWorkspacesItemViewModel>(viewModel, cancellationToken);

        case LocationNavigationSettings.RecentLocations:
          var items = await this.LoadItemContent(viewModel, cancellationToken);
          return items.FirstOrDefault() ?? viewModel;

        case LocationNavigationSettings.DiscussionRooms:
          return viewModel is SuggestedRecentLocationsViewModel ? (await this.LoadItemContent(viewModel, cancellationToken)).FirstOrDefault() : viewModel;
      }

      return viewModel;
    }

    /// <summary>
    /// Expands and loads the node, then expands and loads its first child of type T. It returns
    /// that child, or null when none exists.
    /// </summary>
    private async Task<ItemViewModel> GetWorkspaceViewModel<T>(ItemViewModel viewModel, CancellationToken cancellationToken)
    {
      viewModel.IsExpanded = true;
      await LoadItemContent(viewModel, cancellationToken);

      var model = viewModel.Children.FirstOrDefault(x => x is T);
      model.NullCheck(x => x.IsExpanded = true);
      if (model != null)
      {
        await LoadItemContent(model, cancellationToken);
      }

      return model;
    }

    /// <summary>
    /// Builds the id path to a cabinet. The adapter's path is reversed so that the first id is the
    /// one matched against the top-level items when the walk starts.
    /// </summary>
    private List<string> GetNavigationPathForWorkspace(string workspacesNavigationCabinetId)
    {
      var result = ndFileExplorerAdapter.GetItemPath(
        new StorageItemInfo
        {
          Id = workspacesNavigationCabinetId,
          ItemType = StorageItemType.Cabinet
        }).ToResultOrException();
      result.Reverse();

      return result.Select(x => x.Id).ToList();
    }

    /// <summary>
    /// Shows a navigation-unavailable node in place of the repositories, with a caption that
    /// depends on whether the failure was a lost connection. An existing placeholder at the front
    /// is reused and its refreshing state is cleared. A new one is added only if the load was not
    /// cancelled.
    /// </summary>
    private void AddNavigationUnavailableInsteadOfRepositories(Tuple<OperationResult<List<StorageItemInfo>>, ItemsLoadingProcessInfo> result)
    {
      var res = result.Item1;
      var errorMessage = res.Status == OperationStatus.NoConnection ?
        Resources.NavigationUnavailableNoConnectionCaption
        : Resources.NavigationUnavailableCaption;

      if (repositoryViewModels.FirstOrDefault() is NavigationUnavailableItemViewModel unavailableItem)
      {
        unavailableItem.ErrorMessage = errorMessage;
        unavailableItem.IsRefreshing = false;
      }
      else
      {
        var navUnavailableVmViewModel = new NavigationUnavailableItemViewModel(null)
                                        {
                                          RefreshAction = action =>
                                                          {
                                                            // Refreshing repeats the repository load with the
                                                            // original loading info and then runs the callback
                                                            // supplied by the placeholder.
                                                            loadRepositories.Execute(result.Item2);

                                                            action?.Invoke();
                                                          },
                                          ErrorMessage = errorMessage
                                        };

        navUnavailableVmViewModel.ErrorMessage = errorMessage;

        if (!result.Item2.CancellationToken.IsCancellationRequested)
        {
          repositoryViewModels.Add(navUnavailableVmViewModel);
          InsertRepositoryItem(navUnavailableVmViewModel);
        }
      }
    }

    /// <summary>
    /// Applies a fetched repository list. Cancelled loads are ignored, failures show the
    /// unavailable node, and otherwise the placeholder is removed from Items before the filtered
    /// repositories are wrapped and the path load begins. An empty filtered list returns before the
    /// repository list is replaced.
    /// </summary>
    private void RepositoriesProcessResult(Tuple<OperationResult<List<StorageItemInfo>>, ItemsLoadingProcessInfo> result)
    {
      if (result.Item2.CancellationToken.IsCancellationRequested)
      {
        return;
      }

      if (!result.Item1.HasResult)
      {
        AddNavigationUnavailableInsteadOfRepositories(result);
        return;
      }

      if (repositoryViewModels.FirstOrDefault() is NavigationUnavailableItemViewModel navigationUnavailableItemViewModel)
      {
        ModifyItemsCollection(() => { Items.Remove(navigationUnavailableItemViewModel); });
      }

      // Example: CabinetsToShow naming repositories A, A and B gives the distinct ids {A, B}, so
      // fetched repositories A, B and C are reduced to A and B.
      var accessibleRepositoriesIds = this.CabinetsToShow?.Select(cabinet => cabinet.RepositoryId).Distinct().ToList();
      var accessibleRepositories = result.Item1.ToResult()?.Where(repositoryModel => accessibleRepositoriesIds?.Any() != true || accessibleRepositoriesIds.Contains(repositoryModel.Id)).ToList();
      if (accessibleRepositories == null || !accessibleRepositories.Any())
      {
        return;
      }

      repositoryViewModels.Clear();
      this.UserRepositoryCount = accessibleRepositories.Count;

      foreach (var repositoryVm in accessibleRepositories.Select(info => ViewModelFactory.CreateRepositoryItemViewModel(info)).ToList())
      {
        repositoryVm.CabinetsToShow = this.CabinetsToShow;
        // With a single repository, that repository is expanded and hidden.
        if (UserRepositoryCount == 1)
        {
          repositoryVm.IsExpanded = true;
          repositoryVm.IsVisible = false;
        }

        repositoryViewModels.Add(repositoryVm);
      }

      ExecuteLoadPath(result.Item2);
    }

    /// <summary>
    /// Registers at most once; while registered, every ReactiveUI user error is answered with
    /// CancelOperation.
    /// </summary>
    private void RegisterUserErrorHandler()
    {
      if (userErrorHandler == null)
      {
        userErrorHandler = UserError.RegisterHandler(_ => Observable.Return(RecoveryOptionResult.CancelOperation));
      }
    }

    /// <summary>
    /// Path navigation is skipped when the tree shows a current-document or compare-documents node,
    /// or when the load was cancelled.
    /// </summary>
    protected virtual void ExecuteLoadPath(ItemsLoadingProcessInfo itemsLoadingProcessInfo)
    {
      if (GetNodesViewModels().FirstOrDefault(item => item is CurrentDocumentItemViewModel) == null)
      {
        if (!GetNodesViewModels().Any(item => item is CompareDocumentsItemViewModel)
             && !itemsLoadingProcessInfo.CancellationToken.IsCancellationRequested)
        {
          LoadPath.Execute(itemsLoadingProcessInfo);
        }
      }
    }

    private void SetRepositoriesLoading(bool isLoading)
    {
      if (isLoading)
      {
        // No wait item is added while the unavailable placeholder is showing.
        if (!(repositoryViewModels.FirstOrDefault() is NavigationUnavailableItemViewModel))
        {
          waitItemViewModel = new WaitItemViewModel();
          InsertRepositoryItem(waitItemViewModel);
        }
      }
      else
      {
        if (waitItemViewModel == null)
        {
          return;
        }

        // Removing the item only when it exists makes a repeated "not loading" call a no-op.
        ModifyItemsCollection(() => { Items.Remove(waitItemViewModel); });
        waitItemViewModel.Dispose();
        waitItemViewModel = null;
      }
    }

    /// <summary>
    /// Fetches the top-level directories; null asks the adapter for the root level. On an exception
    /// the error is logged and an empty OperationResult is paired with the same loading info, so
    /// processing continues.
    /// </summary>
    private Tuple<OperationResult<List<StorageItemInfo>>, ItemsLoadingProcessInfo> GetRepositories(ItemsLoadingProcessInfo itemsLoadingProcessInfo)
    {
      RegisterUserErrorHandler();

      try
      {
        return new Tuple<OperationResult<List<StorageItemInfo>>, ItemsLoadingProcessInfo>(Adapter.GetDirectories(null), itemsLoadingProcessInfo);
      }
      catch (Exception ex)
      {
        exceptionLogger.Log(ex, true, false);
        return new Tuple<OperationResult<List<StorageItemInfo>>, ItemsLoadingProcessInfo>(
                new OperationResult<List<StorageItemInfo>>(), itemsLoadingProcessInfo);
      }
    }

    public void UnregisterUserErrorHandler()
    {
      userErrorHandler?.Dispose();
      userErrorHandler = null;
    }

    /// <summary>
    /// Picks the directory a search should run in. If cabinet navigation is forced, or the current
    /// directory is not a search node and the container id is empty or differs from that
    /// directory's model id, the result is the directory's parent cabinet. When that cabinet is
    /// absent, the method navigates to the given cabinet with highlighting but without loading its
    /// content.
    /// </summary>
    public async Task<ItemViewModel> NavigateToSearchContainer(SearchContainerInfo containerInfo, bool useHightlightedDirectory = false, bool forceCabinetNavigation = false)
    {
      var currentDirectory = useHightlightedDirectory ? HighlightedDirectory : PopulatedDirectory;

      if (
          forceCabinetNavigation ||
          (!(currentDirectory is SearchItemViewModel) &&
           (string.IsNullOrEmpty(containerInfo.ContainerId) || !string.Equals(currentDirectory?.Model?.Id, containerInfo.ContainerId))))
      {
        var cabinet = currentDirectory?.GetParentCabinet();
        return cabinet ?? (await NavigateToCabinet(containerInfo.RepositoryId, containerInfo.CabinetId, true, false));
      }

      // A search node is replaced by its parent; otherwise the current directory already matches
      // the container.
      return currentDirectory is SearchItemViewModel ? currentDirectory.Parent : currentDirectory;
    }

    /// <summary>
    /// Loads the populated directory's children if needed, then navigates to the child with the
    /// given id. Nothing happens when no child has that id.
    /// </summary>
    public async Task SelectPopulatedDirectoryChildItem(string itemId)
    {
      if (!PopulatedDirectory.WasChildrenListExpanded)
      {
        await LoadItemContent(PopulatedDirectory, ItemsLoadingCancellationToken?.Token ?? default);
      }

      var reference = PopulatedDirectory.Children.FirstOrDefault(childItem => childItem.Id.AreIdsEqual(itemId));
      if (reference != null)
      {
        SetNavigatedDirectory(reference);
      }
    }

    /// <summary>
    /// Loads a node's children through the content provider and installs them with SetChildren.
    /// Nodes with only static children return those children at once. A load already in progress
    /// for the same node returns the shared task. Cancelling the token also cancels the adapter
    /// operation through its generated id.
    /// </summary>
    protected Task<IEnumerable<ItemViewModel>> LoadItemContent(ItemViewModel item, CancellationToken cancellationToken, Action<ItemViewModel> onChildrenSet = null)
    {
      if (item.HasOnlyStaticChildren)
      {
        return Task.FromResult(item.Children.AsEnumerable());
      }

      if (!loadingTasks.TryGetValue(item, out var result))
      {
        if (!(result?.IsCanceled == true))
        {
          var operationId = Guid.NewGuid().ToString();
          result = itemContentProvider.GetContent(item, true, null, ItemTypesToIgnore, operationId, cancellationToken);
          cancellationToken.WhenAnyValue(token => token.IsCancellationRequested).Subscribe(isCancellationRequested =>
                                                                                           {
                                                                                             if (isCancellationRequested)
                                                                                             {
                                                                                               ndFileExplorerAdapter.CancelOperation(operationId);
                                                                                             }
                                                                                           });

          result.ConfigureAwait(false);
          // The continuation installs the children only when the load succeeded and the token was
          // not cancelled. It always removes the node's entry from loadingTasks. Reading
          // task.Result means a faulted load also faults the returned task.
          var continuationTask = result.ContinueWith(task =>
                                                     {
                                                       ModifyItemsCollection(() =>
                                                                             {
                                                                               if (task.IsCompleted && !task.IsFaulted && !cancellationToken.IsCancellationRequested)
                                                                               {
                                                                                 item.SetChildren(task.Result.ToList(), true);
                                                                                 onChildrenSet?.Invoke(item);
                                                                               }

                                                                               loadingTasks.TryRemove(item, out _);
                                                                             });
                                                       return task.Result;
                                                     });
          continuationTask.ConfigureAwait(false);
          result = continuationTask;

          // Only loads still running are registered, so a load that has already completed is not
          // stored.
          if (!result.IsCompleted && !result.IsCanceled)
          {
            loadingTasks.TryAdd(item, result);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// For a repository node with no wait pending, expands every child cabinet with workspaces
    /// whose children are not loaded, and records a task per cabinet that completes when
    /// WasChildrenListExpanded becomes true. The returned task completes with null when all of them
    /// end, whether they succeed, fail or are cancelled. In all other cases an already completed
    /// task is returned.
    /// </summary>
    private Task SetCabinetWithWorkspacesExpanded(ItemViewModel viewModel, CancellationToken cancellationToken)
    {
      if (repositoryViewModels.Contains(viewModel) && cabinetWithWorkspacesExpanded == null)
      {
        // Starts as true only when the repository has no cabinets with workspaces, since then
        // there is nothing to wait for.
        CabinetsWithWorkspacesExpanded = !viewModel.Children.OfType<CabinetWithWorkspacesItemViewModel>().Any();

        var cabinetWithWorkspacesExpandedList = new List<Task<IObservedChange<ItemViewModel, bool>>>();
        foreach (var cabinetViewModel in viewModel.Children)
        {
          if (cancellationToken.IsCancellationRequested)
          {
            break;
          }

          if (cabinetViewModel is CabinetWithWorkspacesItemViewModel)
          {
            // The lock is held while the flag is read and the watch is attached, together with
            // setting IsExpanded.
            lock (cabinetViewModel.WasChildrenListExpandedLock)
            {
              if (!cabinetViewModel.WasChildrenListExpanded)
              {
                cabinetWithWorkspacesExpandedList.Add(cabinetViewModel.ObservableForProperty(x => x.WasChildrenListExpanded)
                  .Where(change => change.Value)
                  .Take(1)
                  .ToTask(cancellationToken));

                cabinetViewModel.IsExpanded = true;
              }
            }
          }
        }

        var tasksCompletionSource = new TaskCompletionSource<IObservedChange<ItemViewModel, bool>[]>();
        // With no cabinets to wait for, WhenAll completes at once, so the wait state is cleared
        // almost immediately.
        cabinetWithWorkspacesExpandedTask = Task.WhenAll(cabinetWithWorkspacesExpandedList.ToArray());
        cabinetWithWorkspacesExpandedTask.ContinueWith(_ =>
        {
          tasksCompletionSource.SetResult(null);
        });
        cabinetWithWorkspacesExpanded = cabinetWithWorkspacesExpandedTask.ToObservable().Take(1);

        // On completion the expanded flag is set and the shared wait state is cleared, so later
        // navigation steps apply their selection directly; an error only clears the state.
        cabinetWithWorkspacesExpanded.Subscribe(_ =>
        {
          CabinetsWithWorkspacesExpanded = true;

          cabinetWithWorkspacesExpanded = null;
          cabinetWithWorkspacesExpandedTask = null;
        },
        _ =>
        {
          cabinetWithWorkspacesExpanded = null;
          cabinetWithWorkspacesExpandedTask = null;
        });

        return tasksCompletionSource.Task;
      }

      var tc = new TaskCompletionSource<IObservedChange<ItemViewModel, bool>[]>();
      tc.SetResult(null);
      return tc.Task;
    }

    /// <summary>
    /// Resets the tree: cancels and disposes every expand-subfolders source under their lock,
    /// cancels item loading, empties the repository and item collections, and clears the selection
    /// and workspace-cabinet state so the next load starts fresh.
    /// </summary>
    protected void ClearTreeView()
    {
      lock (CreateExpandSubfoldersCancellationSourceLock)
      {
        foreach (var cancellationTokenSource in ExpandSubfoldersCancellationSources)
        {
          cancellationTokenSource.Value.Cancel();
          cancellationTokenSource.Value.Dispose();
        }

        ExpandSubfoldersCancellationSources.Clear();
      }

      ItemsLoadingCancellationToken?.Cancel();
      repositoryViewModels.Clear();
      ModifyItemsCollection(() => Items.Clear());
      IsLoadFinished = false;
      PopulatedDirectory = null;
      HighlightedDirectory = null;
      ExistCabinetsWithWorkspaces = false;
      cabinetWithWorkspacesExpanded = null;
      cabinetWithWorkspacesExpandedTask = null;
      CabinetsWithWorkspacesExpanded = false;
    }

    protected IReactiveCommand<object> LoadPath { get; private set; }
    /// <summary>
    /// Executed when a navigation or expand step has finished setting the tree's selection.
    /// </summary>
    public IReactiveCommand<object> LoadFinished { get; set; }
    public bool IsLoadFinished { get; protected set; }

    public ItemViewModel HighlightedDirectory
    {
      get => highlightedDirectory;
      set => this.RaiseAndSetIfChanged(ref highlightedDirectory, value);
    }

    public virtual ItemViewModel PopulatedDirectory
    {
      get => populatedDirectory;
      set => this.RaiseAndSetIfChanged(ref populatedDirectory, value);
    }

    public IReactiveCommand<object> PopulateDirectoryCommand { get; set; }
    public IReactiveCommand<object> PopulateAndChangeExpandedStat { get; set; }
    public INdFileExplorerAdapter Adapter => ndFileExplorerAdapter;
    public ViewModelFactory ViewModelFactory => viewModelFactory;
    public IDialogFactory DialogFactory => dialogFactory;
    public IReactiveCommand<object> AddNewFolder { get; private set; }

    public bool IsAddFolderCalculating
    {
      get => isAddFolderCalculating;
      set => this.RaiseAndSetIfChanged(ref isAddFolderCalculating, value);
    }

    public string AddFolderTooltip
    {
      get => addFolderTooltip;
      set => this.RaiseAndSetIfChanged(ref addFolderTooltip, value);
    }

    public IReactiveCommand<object> GoToWorkspaceCommand { get; set; }

    /// <summary>
    /// Set by ORing the per-repository checks, so it only changes from false to true until
    /// ClearTreeView resets it.
    /// </summary>
    public bool ExistCabinetsWithWorkspaces
    {
      get => existCabinetsWithWorkspaces;
      set => this.RaiseAndSetIfChanged(ref existCabinetsWithWorkspaces, value);
    }

    /// <summary>
    /// True when the workspace cabinets under a repository have finished loading or there were
    /// none; ClearTreeView resets it to false.
    /// </summary>
    public bool CabinetsWithWorkspacesExpanded
    {
      get => cabinetsWithWorkspacesExpanded;
      set => this.RaiseAndSetIfChanged(ref cabinetsWithWorkspacesExpanded, value);
    }

    /// <summary>
    /// Number of repositories left after the CabinetsToShow filter; a value of 1 expands and hides
    /// that repository.
    /// </summary>
    public int UserRepositoryCount { get; set; }

    public bool FocusOnInitialNavigation
    {
      get => focusOnInitialNavigation;
      set => this.RaiseAndSetIfChanged(ref focusOnInitialNavigation, value);
    }

    /// <summary>
    /// Item types passed to the content provider on every load so that they are left out of the
    /// loaded children.
    /// </summary>
    public IEnumerable<StorageItemType> ItemTypesToIgnore { get; set; }
  }
}

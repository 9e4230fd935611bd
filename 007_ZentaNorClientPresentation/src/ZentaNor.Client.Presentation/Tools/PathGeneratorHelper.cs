/*
 * Builds the location text and address-bar entries shown for items in the navigation tree, and
 * parses backslash-joined paths back into parts. Paths come either from the item's local parent
 * chain or from the server through INdFileExplorerAdapter (item paths, document location trees,
 * membership data). Each entry is then checked by IsStorageItemTypeVisible, which hides repository
 * roots, grouping nodes and some workspaces. The string helpers at the end split, trim and format
 * those joined paths for recent-location captions.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.Client.Presentation.Tools
{
  public static class PathGeneratorHelper
  {
    /// <summary>
    /// Used both to join visible names and to split or trim paths, so all helpers here treat a
    /// backslash as the only separator.
    /// </summary>
    private const string PATH_SEPARATOR = "\\";

    public static string GetCurrentElementLocation(ItemViewModel model, INdFileExplorerAdapter ndFileExplorerAdapter)
    {
      try
      {
        List<ItemViewModel> parentLineLocal = model.GetParentLine();
        // Only the count is used, so that a lone repository root can be hidden.
        OperationResult<List<StorageItemInfo>> directories = ndFileExplorerAdapter.GetDirectories(null);
        var repositoriesCount = directories.HasResult ? directories.Result.Count : 0;
        // When the parent chain already reaches the repository root, the local chain is used and
        // no server path request is made.
        if (parentLineLocal.Last<ItemViewModel>().Model.NullCheck(x => x.ItemType == StorageItemType.RepositoryRoot, false))
        {
          // After reversing, the first element is the repository root, whose Id selects the
          // membership entry used for the visibility checks.
          parentLineLocal.Reverse();
          var visibleParentNames = parentLineLocal.Where(x => IsStorageItemTypeVisible(x.Model.ItemType, repositoriesCount, parentLineLocal.First().Id, ndFileExplorerAdapter)).Select(x => x.Name);
          return string.Join(PATH_SEPARATOR, visibleParentNames);
        }
        // Otherwise the path comes from the server and is reversed; its RepositoryRoot entry
        // supplies the repository id.
        var path = ndFileExplorerAdapter.GetItemPath(model.Model).ToResultOrException<List<NdPathItem>>(false);
        path.Reverse();
        var visiblePathNames = path.Where(x => IsStorageItemTypeVisible(x.Type, repositoriesCount, path.First(pathItem => pathItem.Type == StorageItemType.RepositoryRoot).Id, ndFileExplorerAdapter)).Select(x => x.Name);
        return string.Join(PATH_SEPARATOR, visiblePathNames);
      }
      catch
      {
        // Any failure, including a missing repository root or a repository absent from membership,
        // yields null rather than a partial path.
        return null;
      }
    }

    public static List<AddressBarItemViewModel> GetCurrentElementLocation(List<ItemViewModel> parentLine, BaseNavigationTreeViewModel navigationTreeViewModel, INdFileExplorerAdapter ndFileExplorerAdapter, string currentDocumentId = null)
    {
      ItemViewModel itemViewModel = parentLine.Last<ItemViewModel>();
      // A document id makes the server's location tree take priority over the local parent chain.
      if (!string.IsNullOrEmpty(currentDocumentId))
      {
        LocationsTree locationsTree = ndFileExplorerAdapter.GetDocumentLocationsTree(currentDocumentId).ToResultOrException<LocationsTree>(false);
        if (locationsTree != null)
        {
          List<NdPathItem> serverPath = new List<NdPathItem>();
          // Walks one branch by following the first child at each level, so only the first listed
          // location of the document is shown.
          do
          {
            serverPath.Add(locationsTree);
            locationsTree = locationsTree.ChildItems?.FirstOrDefault<LocationsTree>();
            // An inaccessible child gets the unavailable caption and ends the walk.
            if (locationsTree != null && locationsTree.Type == StorageItemType.InaccessibleItem)
            {
                locationsTree.Name = Resources.NavigationUnavailableCaption;
                break;
            }
          }
          while (locationsTree != null);
          var repositoryId = serverPath.FirstOrDefault(item => item.Type == StorageItemType.RepositoryRoot)?.Id;
          // Only workspace entries receive the cabinet id, since only workspaces depend on the
          // cabinet's external-access flag.
          var cabinetId = serverPath.FirstOrDefault(item => item.Type == StorageItemType.Cabinet)?.Id;
          return serverPath.Select<NdPathItem, AddressBarItemViewModel>(se => new AddressBarItemViewModel()
          {
            Title = se.Name,
            Tag = se,
            IsVisibleInAddressbar = IsStorageItemTypeVisible(se.Type, navigationTreeViewModel.UserRepositoryCount, repositoryId, ndFileExplorerAdapter, se.Type == StorageItemType.Workspace ? cabinetId : null)
          }).ToList<AddressBarItemViewModel>();
        }
        // With no tree returned, the parent chain is used in its given order, unlike the reversed
        // fallback at the end.
        return FilterAddressBarElements(parentLine.Select<ItemViewModel, AddressBarItemViewModel>((x => new AddressBarItemViewModel()
        {
          Title = x.Name,
          Tag = x
        })).ToList<AddressBarItemViewModel>(), navigationTreeViewModel);
      }
      // Recent, home and suggested views, or a search below the first item, show the real server
      // location instead of the virtual tree chain.
      if (itemViewModel is RecentLocationsItemViewModel || itemViewModel is HomeItemViewModel || (itemViewModel is SuggestedRecentLocationsViewModel || parentLine.Skip<ItemViewModel>(1).Any<ItemViewModel>(i => i is SearchItemViewModel)))
      {
        if (parentLine.Count > 1)
        {
          ItemViewModel firstItem = parentLine.First<ItemViewModel>();
          // For a search result the location is that of the search's parent.
          var locationItem = firstItem is SearchItemViewModel ? firstItem.Parent : firstItem;
          List<NdPathItem> serverPath = new List<NdPathItem>();
          // A cached server path on a recent location avoids a server request, but the group entry
          // is inserted into that same cached list.
          if (itemViewModel is RecentLocationsItemViewModel && locationItem?.ServerPathCollection != null)
          {
            serverPath = locationItem.ServerPathCollection;
            AddInternalItemsToFilePath(serverPath);
          }
          else
          {
            serverPath = ndFileExplorerAdapter.GetItemPath(locationItem.Model).ToResultOrException<List<NdPathItem>>(false);
            serverPath.Reverse();
          }
          var repositoryId = serverPath.FirstOrDefault(pathItem => pathItem.Type == StorageItemType.RepositoryRoot)?.Id;
          var cabinetItem = serverPath.FirstOrDefault(x => x.Type.IsCabinet());
          List<AddressBarItemViewModel> addressBarItemViewModelList = serverPath.Select<NdPathItem, AddressBarItemViewModel>((se => new AddressBarItemViewModel()
          {
            Title = se.Name,
            Tag = se,
            IsVisibleInAddressbar = IsStorageItemTypeVisible(se.Type, navigationTreeViewModel.UserRepositoryCount, repositoryId, ndFileExplorerAdapter, se.Type == StorageItemType.Workspace ? cabinetItem?.Id : null),
            IsNavigationEnabled = se.Type != StorageItemType.InaccessibleItem
          })).ToList<AddressBarItemViewModel>();
          // The search node is appended after the server path so the bar ends with the search
          // itself.
          if (firstItem is SearchItemViewModel)
            addressBarItemViewModelList.Add(new AddressBarItemViewModel()
            {
              Title = firstItem.Name,
              Tag = firstItem
            });
          return addressBarItemViewModelList;
        }
      }
      // Reverses the caller's list in place before mapping it.
      parentLine.Reverse();
      return FilterAddressBarElements(parentLine.Select<ItemViewModel, AddressBarItemViewModel>((x => new AddressBarItemViewModel()
      {
        Title = x.Name,
        Tag = x
      })).ToList<AddressBarItemViewModel>(), navigationTreeViewModel);
    }

    public static string ConvertPathItemsToSolidPath(List<AddressBarItemViewModel> pathItems)
    {
      // Hidden entries are dropped, so the joined text matches what the address bar shows.
      var source = pathItems
          .Where(item => item.IsVisibleInAddressbar)
          .Select(item => item.Title);
      return string.Join(PATH_SEPARATOR, source);
    }

    /// <summary>
    /// Removes grouping nodes, replaces recently opened, added or edited titles with fixed wording,
    /// and hides the repository root when the user has exactly one repository. The cast below
    /// assumes every remaining Tag is an ItemViewModel, which holds for both callers.
    /// </summary>
    private static List<AddressBarItemViewModel> FilterAddressBarElements(List<AddressBarItemViewModel> addressElements, BaseNavigationTreeViewModel navigationTreeViewModel)
    {
      return addressElements.Where(element => !(element.Tag is FavoriteWorkspacesItemViewModel) && !(element.Tag is RecentWorkspacesItemViewModel) && !(element.Tag is FoldersItemViewModel)).Select(element =>
      {
        if (element.Tag is RecentlyOpenedItemViewModel)
        {
          element.Title = Resources.RecentlyOpenedDocumentsWording;
          return element;
        }
        if (element.Tag is RecentlyAddedItemViewModel)
        {
          element.Title = Resources.RecentlyAddedDocumentsWording;
          return element;
        }
        if (element.Tag is RecentlyEditedItemViewModel)
        {
          element.Title = Resources.RecentlyEditedDocumentsWording;
          return element;
        }
        var itemViewModel = (ItemViewModel) element.Tag;
        if (itemViewModel.Model != null && itemViewModel.Model.ItemType == StorageItemType.RepositoryRoot && navigationTreeViewModel.UserRepositoryCount == 1)
          element.IsVisibleInAddressbar = false;
        return element;
      }).ToList<AddressBarItemViewModel>();
    }

    /// <summary>
    /// Types that are never shown in the address bar or the joined path, whatever the repository
    /// count.
    /// </summary>
    private static readonly List<StorageItemType> invisibleStorageItemTypes = new List<StorageItemType>()
    {
      StorageItemType.User,
      StorageItemType.RecentLocationsGroup,
      StorageItemType.WorkspaceGroup,
      StorageItemType.NotLoggedInDocument
    };

    public static bool IsStorageItemTypeVisible(StorageItemType type, int repositoriesCount, string repositoryId, INdFileExplorerAdapter ndFileExplorerAdapter, string cabinetId = null)
    {
      // Inaccessible items are shown before membership is fetched, so they need no valid
      // repository id.
      if (type == StorageItemType.InaccessibleItem)
        return true;
      var membershipModel = ndFileExplorerAdapter.GetMembership(null).ToResultOrException<MembershipModel>(false);
      // Membership is fetched on every call; First throws when repositoryId is not among the
      // user's repositories.
      var isExternalUser = membershipModel.Repositories.First(repository => repository.Guid == repositoryId).UserType == Rest.Contracts.Enums.V2.UserType.External;
      // Null when no cabinet matches, including a null cabinetId, and null does not hide a
      // workspace below.
      var isExternalHasAccessToWorkspaces = membershipModel.Repositories.First(repo => repo.Guid == repositoryId).Cabinets.FirstOrDefault(x => x.Guid == cabinetId)?.IsExternalHasAccessToWorkspaces;
      // Hidden when it is the root of the only repository, a type in the invisible set, or a
      // workspace that an external user may not open because the cabinet explicitly denies access.
      if (type != StorageItemType.RepositoryRoot || repositoriesCount != 1)
      {
        if (!invisibleStorageItemTypes.Contains(type))
        {
          return !(type == StorageItemType.Workspace && isExternalUser && isExternalHasAccessToWorkspaces == false);
        }
      }
      return false;
    }

    /// <summary>
    /// Removes whole segments from the end or the start. For "A\B\C": count 1 gives "A\B", count 2
    /// gives "A", and from the start count 1 gives "B\C".
    /// </summary>
    public static string RemovePathElements(
      string fullPath,
      int elementsCount = 1,
      bool keepAtLeastOneElement = true,
      bool startFromEnd = true)
    {
      if (fullPath == null)
        return string.Empty;
      var separatorIndex = startFromEnd ? fullPath.LastIndexOf(PATH_SEPARATOR, System.StringComparison.InvariantCultureIgnoreCase) : fullPath.IndexOf(PATH_SEPARATOR, System.StringComparison.InvariantCultureIgnoreCase);
      // Stops early once no separator remains, leaving elementsCount above zero; count 0 returns
      // the path unchanged.
      while (separatorIndex != -1 && elementsCount >= 1)
      {
        fullPath = startFromEnd ? fullPath.Remove(separatorIndex, fullPath.Length - separatorIndex) : fullPath.Remove(0, separatorIndex + PATH_SEPARATOR.Length);
        separatorIndex = startFromEnd ? fullPath.LastIndexOf(PATH_SEPARATOR, System.StringComparison.InvariantCultureIgnoreCase) : fullPath.IndexOf(PATH_SEPARATOR, System.StringComparison.InvariantCultureIgnoreCase);
        --elementsCount;
      }
      // For "A\B\C" with count 3, the last segment "A" is kept by default, but an empty string is
      // returned when keepAtLeastOneElement is false.
      if (!keepAtLeastOneElement && elementsCount >= 1)
        return string.Empty;
      return fullPath;
    }

    public static string GetPathElement(
      string fullPath,
      int elementPosition,
      bool startFromEnd = true)
    {
      if (fullPath == null)
        return string.Empty;
      // Empty segments are kept, so doubled or edge separators still count as positions.
      var pathElements = fullPath.Split(new string[]{PATH_SEPARATOR}, System.StringSplitOptions.None);
      // Position 0 from the end of "A\B\C" is "C"; from the start it is "A". Negative or too large
      // positions give an empty string.
      if (pathElements.Length > elementPosition && elementPosition >= 0)
        return startFromEnd ? pathElements[pathElements.Length - elementPosition - 1] : pathElements[elementPosition];
      return string.Empty;
    }

    public static string GetRecentLocationPath(
      string serverPath,
      bool showRepository,
      string currentLocationName,
      bool includeCurrentLocationIntoPath = true)
    {
      if (string.IsNullOrEmpty(serverPath))
        return Resources.PathUnavailableCaption;
      // A plain suffix test, so any path whose text ends with the name counts, not only a whole
      // last segment.
      var pathEndsWithCurrentLocation = serverPath.EndsWith(currentLocationName, System.StringComparison.InvariantCultureIgnoreCase);
      if (pathEndsWithCurrentLocation && !includeCurrentLocationIntoPath)
        serverPath = RemovePathElements(serverPath);
      var locationName = includeCurrentLocationIntoPath ? currentLocationName : GetPathElement(serverPath, 0);
      // For "Repo\Cab\WS" with current "WS" and inclusion, the path becomes "Repo\Cab", and "Cab"
      // when the repository is hidden, giving the formatter ("WS", "Cab").
      var locationPath = !pathEndsWithCurrentLocation & includeCurrentLocationIntoPath ? serverPath : RemovePathElements(serverPath, 1, false);
      if (!showRepository)
        locationPath = RemovePathElements(locationPath, 1, false, false);
      // Without inclusion the same input gives name "Cab" and path "Repo", which hiding the
      // repository empties, so "Cab" alone is returned.
      if (string.IsNullOrEmpty(locationPath) || string.Equals(locationName, locationPath, System.StringComparison.InvariantCultureIgnoreCase))
        return ((!includeCurrentLocationIntoPath && locationName.Equals(currentLocationName)) ? string.Empty : locationName);
      return string.Format(Resources.RecentLocationToolTipFormatter, locationName, locationPath);
    }

    private static void AddInternalItemsToFilePath(List<NdPathItem> ndPathItems)
    {
      // Inserts a recent-locations group entry before the first workspace; that type is in the
      // invisible set, so it stays in the list but is hidden from the bar. Paths without a
      // workspace are left unchanged.
      var ndPathItem = ndPathItems.FirstOrDefault(i => i.Type == StorageItemType.Workspace);
      if (ndPathItem == null)
        return;
      ndPathItems.Insert(ndPathItems.IndexOf(ndPathItem), new NdPathItem()
      {
        Type = StorageItemType.RecentLocationsGroup,
        Name = Common.Properties.Resources.RecentWorkspacesTitle
      });
    }
  }
}

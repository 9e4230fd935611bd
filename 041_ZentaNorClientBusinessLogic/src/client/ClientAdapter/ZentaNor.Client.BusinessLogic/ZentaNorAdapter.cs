/*
 * Wraps a versioned REST facade (V1 and V2) behind adapter methods for workspaces, cabinets,
 * repositories, the home page and recent-document lists, and returns each outcome as an
 * OperationResult. Most methods issue one facade call and use ContinueWith to turn the response
 * into StorageItemInfo items, tuples of list name and items, or a bool. Methods that take an
 * operationId first turn it into a CancellationToken with ObtainCancellationToken and pass that
 * token to the REST call. Recent and favorite workspace lists are cached per cabinet, so the
 * adding and fetching methods invalidate those caches at set points in their call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Decorators;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest;
using ZentaNor.Rest.Contracts;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Infrastructure.Enums;
using ZentaNor.Rest.Infrastructure.Helpers.Interfaces;
using ListViewResponse = ZentaNor.Rest.Contracts.Models.V2.ListViewResponse;
using MembershipModel = ZentaNor.Rest.Contracts.Models.V2.MembershipModel;
using NdContentItemsListWithAttributes = ZentaNor.Rest.Contracts.Models.V1.NdContentItemsListWithAttributes;
using NdContentItemWithAttributes = ZentaNor.Rest.Contracts.Models.V1.NdContentItemWithAttributes;
using NdDocumentInformation = ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation;
using NdDocumentStat = ZentaNor.Rest.Contracts.Models.V1.NdDocumentStat;
using NdList = ZentaNor.Rest.Contracts.Models.V1.NdList;
using OperationResult = ZentaNor.Rest.Contracts.Models.OperationResult;
using Resources = ZentaNor.Client.Common.Contracts.Properties.Resources;

namespace ZentaNor.Client.BusinessLogic
{
    public partial class ZentaNorAdapter : IZentaNorAdapter, ICacheControl
    {
        public OperationResult AddWorkspaceToRecent(string cabinetId, string workspaceId, string operationId = null)
        {
            // A null, empty or whitespace cabinet or workspace id ends the call as a success
            // without any REST request, so callers get no error for these inputs.
            if (string.IsNullOrWhiteSpace(cabinetId) || string.IsNullOrWhiteSpace(workspaceId))
            {
                return OperationResult.Successful();
            }

            // The same token is passed to the recent check and to the add request, so cancelling
            // the operation reaches both steps.
            var cancellationToken = ObtainCancellationToken(operationId);

            // When the workspace is already in the recent list, no add request is sent and the
            // recent cache is left as it is.
            if (CheckIfWorkspaceIsRecent(cabinetId, workspaceId, cancellationToken))
            {
                return OperationResult.Successful();
            }

            // The add response is discarded. Only its completion is used to drop the cached recent
            // list and report success.
            return restApiFacade.V1.Workspace.AddWorkspaceToRecent(workspaceId, cancellationToken).ContinueWith(() =>
            {
                // Invalidation runs only inside the continuation, after the add request, so a
                // later GetRecentWorkspaces call for this cabinet rebuilds the list with the new
                // entry.
                InvalidateRecentWorkspaces(cabinetId);
                return OperationResult.Successful();
            });
        }

        public OperationResult<StorageItemInfo> AddWorkspaceToRecentByProfile(string cabinetId, string parentAttributeValue, string childAttributeValue = null, string operationId = null)
        {
            var cancellationToken = ObtainCancellationToken(operationId);

            // Here the recent cache is dropped before the REST call and without any condition, so
            // it is cleared whether or not the add succeeds.
            InvalidateRecentWorkspaces(cabinetId);

            // The workspace is found by the parent and optional child attribute values inside the
            // cabinet rather than by its id. The DocInfo of the returned document information
            // becomes the result item.
            return restApiFacade.V1.Workspace.AddWorkspaceToRecent(cabinetId, parentAttributeValue, childAttributeValue, cancellationToken).ContinueWith(
                (NdDocumentInformation info) =>
                {
                    return CreateStorageItemInfo(info.DocInfo);
                });
        }

        public OperationResult<List<Tuple<string, List<StorageItemInfo>>>> GetHomeContent(string documentTypeFilter, List<int> profileAttributeIdsToLoad)
        {
            // Two branches: profile attributes are requested and kept only when NullCheck reports
            // that the id list has entries. Otherwise null is sent and only standard attributes
            // are converted.
            if (profileAttributeIdsToLoad.NullCheck(p => p.Any()))
            {
                return restApiFacade.V1.User.GetUserHomePage(documentTypeFilter, false, profileAttributeIdsToLoad).ContinueWith((NdContentItemsListWithAttributes[] ndContentItemsLists) => ndContentItemsLists.Select((NdContentItemsListWithAttributes list) =>
                {
                    // Items with a null or empty extension are dropped. For example, a list of
                    // three items where one has no extension yields two StorageItemInfo entries.
                    var storageItemInfo = list.NdContentItemWithAttributes.Where((NdContentItemWithAttributes item) => !string.IsNullOrEmpty(item.StandardAttributes.Extension))
                                              .Select(CreateStorageItemInfoWithAttributes)
                                              .ToList();

                    // Each home page list becomes a tuple of its server-side name and its
                    // converted items, in the order the server returned the lists.
                    return new Tuple<string, List<StorageItemInfo>>(list.Name, storageItemInfo);
                })
                                                                                   .ToList());
            }

            return restApiFacade.V1.User.GetUserHomePage(documentTypeFilter, false, null).ContinueWith((NdContentItemsListWithAttributes[] ndLists) => ndLists.Select((NdContentItemsListWithAttributes list) =>
            {
                // Without attribute ids, only each item's StandardAttributes are kept, and the
                // same extension filter is applied before CreateStorageItemInfo.
                return new Tuple<string, List<StorageItemInfo>>(list.Name, list.NdContentItemWithAttributes.Select((NdContentItemWithAttributes item) => item.StandardAttributes)
                                                                                .Where((NdDocumentStat item) => !string.IsNullOrEmpty(item.Extension))
                                                                                .Select(CreateStorageItemInfo)
                                                                                .ToList());
            })
                                                                               .ToList());
        }

        public OperationResult<ListViewResponse> GetRecentlyAccessedDocuments(string documentTypeFilter, bool loadEmailAttributes, List<int> profileAttributeIdsToLoad, int top, SortingInfo sortingInfo, int? skip, string operationId)
        {
            var cancellationToken = ObtainCancellationToken(operationId);

            // Viewed selects the recently accessed list. top and skip page the results, and
            // sortingInfo is translated into a field and a direction. The first argument to
            // GetOptionalAttributesForContainerRequest is false, and the second follows
            // loadEmailAttributes.
            return restApiFacade.V2.Document.Recent(
                       RecentDocumentType.Viewed,
                       documentTypeFilter,
                       top,
                       skip,
                       profileAttributeIdsToLoad,
                       GetOptionalAttributesForContainerRequest(false, loadEmailAttributes),
                       GetSortingField(sortingInfo),
                       GetSortingDirection(sortingInfo),
                       cancellationToken)
                   .ContinueWith(ndContentItemsList => ndContentItemsList);
        }

        public OperationResult<ListViewResponse> GetRecentlyOpenedDocuments(string documentTypeFilter, bool loadEmailAttributes, List<int> profileAttributeIdsToLoad, int top, SortingInfo sortingInfo, int? skip, string operationId)
        {
            var cancellationToken = ObtainCancellationToken(operationId);

            // Same request as the other recent lists but with Opened. The facade result is
            // returned directly, with no continuation.
            return restApiFacade.V2.Document.Recent(
                RecentDocumentType.Opened,
                documentTypeFilter,
                top,
                skip,
                profileAttributeIdsToLoad,
                GetOptionalAttributesForContainerRequest(false, loadEmailAttributes),
                GetSortingField(sortingInfo),
                GetSortingDirection(sortingInfo),
                cancellationToken);
        }


        public OperationResult<ListViewResponse> GetRecentlyEditedDocuments(string documentTypeFilter, bool loadEmailAttributes, List<int> profileAttributeIdsToLoad, int top, SortingInfo sortingInfo, int? skip, string operationId)
        {
            var cancellationToken = ObtainCancellationToken(operationId);

            // Same request shape as the other recent lists, but with Edited as the document type.
            return restApiFacade.V2.Document.Recent(
                       RecentDocumentType.Edited,
                       documentTypeFilter,
                       top,
                       skip,
                       profileAttributeIdsToLoad,
                       GetOptionalAttributesForContainerRequest(false, loadEmailAttributes),
                       GetSortingField(sortingInfo),
                       GetSortingDirection(sortingInfo),
                       cancellationToken)
                   .ContinueWith(ndContentItemsList => ndContentItemsList);
        }

        public OperationResult<ListViewResponse> GetRecentlyAddedDocuments(string documentTypeFilter, bool loadEmailAttributes, List<int> profileAttributeIdsToLoad, int top, SortingInfo sortingInfo, int? skip, string operationId)
        {
            var cancellationToken = ObtainCancellationToken(operationId);

            // Same request shape as the other recent lists, but with Created as the document type.
            return restApiFacade.V2.Document.Recent(
                       RecentDocumentType.Created,
                       documentTypeFilter,
                       top,
                       skip,
                       profileAttributeIdsToLoad,
                       GetOptionalAttributesForContainerRequest(false, loadEmailAttributes),
                       GetSortingField(sortingInfo),
                       GetSortingDirection(sortingInfo),
                       cancellationToken)
                   .ContinueWith(ndContentItemsList => ndContentItemsList);
        }

        public OperationResult<List<StorageItemInfo>> GetRepositories()
        {
            // Repositories are derived from the user's cabinets by grouping on RepositoryId, and
            // each group's name is taken from its first cabinet. For example, cabinets with
            // repository ids A, A and B yield two items, and A is named after the first of its two
            // cabinets.
            return GetUserCabinets()
                .ContinueWith(cabinetInfos => cabinetInfos
                                              .GroupBy(info => info.RepositoryId)
                                              .Select(grouping =>
                                              {
                                                  var item = new StorageItemInfo { Id = grouping.Key };
                                                  ((FileNameInfo)item).Name = grouping.First()
                                                                                      .RepositoryName;
                                                  // The group key becomes the item id, so each
                                                  // distinct RepositoryId produces exactly one
                                                  // repository item.
                                                  item.ItemType = StorageItemType.Repository;
                                                  return item;
                                              })
                                              .ToList());
        }


        public OperationResult<List<StorageItemInfo>> GetCabinets(string parentRepositoryId)
        {
            return GetUserCabinets()
                .ContinueWith(cabinetInfos => cabinetInfos
                                              .Where(info => info.RepositoryId == parentRepositoryId)
                                              .Select(info =>
                                              {
                                                  var item = new StorageItemInfo { Id = info.Id };
                                                  ((FileNameInfo)item).Name = info.Name;
                                                  item.IsCollaborationSpacesEnabled =
                                                      info.IsCollaborationSpacesEnabled;
                                                  // A WorkspaceAttributeId above zero marks the
                                                  // cabinet as holding workspaces. Zero or a negative
                                                  // value makes it a plain folder, so a value of 3
                                                  // gives Workspace and 0 gives Folder.
                                                  item.ItemType = info.WorkspaceAttributeId > 0 ? StorageItemType.Workspace : StorageItemType.Folder;
                                                  // HideFoldersNode and IsCollaborationSpacesEnabled
                                                  // are copied from the cabinet info unchanged.
                                                  item.HideFoldersNode = info.HideFoldersNode;
                                                  return item;
                                              })
                                              .ToList());
        }

        public OperationResult<bool> CheckForCabinetWithWorkspaces()
        {
            return GetMembership(null)
                .ContinueWith((MembershipModel membership) =>
                {
                    // True when any repository has a cabinet with a workspace attribute above zero
                    // that the user can reach. That means the user type is not Externanl, or
                    // collaboration spaces are off, or IsExternalHasAccessToWorkspaces is true. A
                    // null access flag counts as no access, so an Externanl user in a
                    // collaboration-enabled cabinet with a null flag does not count.
                    return membership.Repositories
                                     .Any(repository => repository.Cabinets
                                                                  .Any(cabinet => cabinet.WorkspaceAttribute > 0 &&
                                                                                  (repository.UserType != UserType.Externanl ||
                                                                                   !cabinet.IsCollaborationSpaceEnabled ||
                                                                                   cabinet.IsExternalHasAccessToWorkspaces == true)));
                });
        }

        public OperationResult<List<StorageItemInfo>> GetCabinetFolders(string parentCabinetId)
        {
            // Top-level folders are requested with the CabinetTopLevelFolders attribute set, and
            // the converter output is materialized into a list.
            return restApiFacade.V2.Cabinet.GetCabinetFolders(parentCabinetId, OptionalAttributesHolder.CabinetTopLevelFolders, true)
                                .ContinueWith((ListViewResponse response) => storageItemConverter.Convert(response)
                                                                                                 .ToList());
        }

        public OperationResult<List<StorageItemInfo>> GetRecentWorkspaces(string cabinetId)
        {
            // No operationId is accepted here, so the default token is used and this request
            // cannot be cancelled.
            return GetRecentWorkspacesImpl(cabinetId, default(CancellationToken));
        }


        public OperationResult<List<StorageItemInfo>> GetFavoriteWorkspaces(string cabinetId)
        {
            // When favorite caching is turned off, the cached list for this cabinet is dropped
            // before every request, so each call reads fresh favorites.
            if (!cacheSettings.CacheFavoriteWorkspaces)
            {
                InvalidateFavoriteWorkspaces(cabinetId);
            }

            // Favorites are limited to the "ndws" type, combined with FilterType.and, and scoped
            // to the given cabinet.
            return restApiFacade.V2.User.GetFavorites(
                                    OptionalAttributesHolder.ZentaNorAdapterFavoriteAndRecentWorkspaces,
                                    new List<string> { "ndws" },
                                    FilterType.and,
                                    cabinetId)
                                .ContinueWith((ListViewResponse response) => storageItemConverter.Convert(response)
                                                                                                 .ToList());
        }

        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetWorkspaceContent(string workspaceId, string operationId)
        {
            var cancellationToken = ObtainCancellationToken(operationId);

            return restApiFacade.V1.Workspace.GetWorkspaceContent(workspaceId, true, null, cancellationToken)
                                .ContinueWith((NdList ndList) => new Tuple<string, List<StorageItemInfo>>(string.Empty,
                                                                                                          ndList.Results.NullCheck((IEnumerable<NdDocumentStat> r) => r.Select(CreateStorageItemInfo).ToList())));
        }

        public OperationResult<Tuple<string, List<StorageItemInfo>>> GetWorkspaceDocuments(string workspaceId, string documentTypeFilter, bool loadEmailAttributes, List<int> profileAttributeIdsToLoad, SortingInfo sortingInfo, string skiptoken, string operationId)
        {
            var cancellationToken = ObtainCancellationToken(operationId);

            // The extension filter is built from documentTypeFilter in ShowAllData mode. The
            // filter type it reports through the out parameter is sent along with the filter.
            var extensionsFilter = filterExtensionsHelper.GetExtensionsFilter(documentTypeFilter, ExtensionsFilterMode.ShowAllData, out var filterType);

            // Pages hold 20 items, and skiptoken continues a previous page. The response's
            // SkipToken is returned as the tuple's first element so the caller can request the
            // next page with it.
            return restApiFacade.V2.Container.GetContent(
                    workspaceId,
                    20,
                    skiptoken,
                    profileAttributeIdsToLoad,
                    extensionsFilter,
                    filterType,
                    GetOptionalAttributesForContainerRequest(false, loadEmailAttributes),
                    GetSortingField(sortingInfo),
                    GetSortingDirection(sortingInfo),
                    cancellationToken)
                                .ContinueWith((ListViewResponse response) => new Tuple<string, List<StorageItemInfo>>(response.SkipToken, storageItemConverter.Convert(response).ToList()));
        }
    }
}

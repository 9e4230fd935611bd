/*
 * Contract the file explorer and save dialogs use to browse and edit server-side storage through
 * Rest client types: paths, directories, home and recent content, queries, searches and
 * workspaces; lookups, versions and document info; preferences such as recent and suggested
 * locations, dialog view properties, search settings, sort scope and columns; and email location
 * metadata. Most calls return an OperationResult wrapper, and many listing calls take an optional
 * operationId that CancelOperation accepts.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Models;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.Rest.Client.Enums;
using NdLookupOrderByType = ZentaNor.Rest.Contracts.Enums.V1.NdLookupOrderByType;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface INdFileExplorerAdapter
    {
        #region Quick Links

        /// <summary>
        /// Returns void rather than an OperationResult, and needs only the document id.
        /// </summary>
        void CopyDocumentLinkToClipboard(string documentId);

        /// <summary>
        /// Returns NdPathItem entries for the given storage item.
        /// </summary>
        OperationResult<List<NdPathItem>> GetItemPath(StorageItemInfo storageItem);

        OperationResult<List<StorageItemInfo>> GetDirectories(StorageItemInfo parentDirectory);

        /// <summary>
        /// GetDirectories takes only the parent, while this call also takes a documentTypeFilter
        /// string.
        /// </summary>
        OperationResult<List<StorageItemInfo>> GetDirectoryContent(StorageItemInfo parentDirectory, string documentTypeFilter);

        /// <summary>
        /// Home content comes back grouped: each tuple pairs a string with its own list of items,
        /// so one call can return several sections.
        /// </summary>
        OperationResult<List<Tuple<string, List<StorageItemInfo>>>> GetHomeContent(string documentTypeFilter);

        /// <summary>
        /// The four recent-document calls share one shape: a documentTypeFilter and an optional
        /// operationId that CancelOperation can later target.
        /// </summary>
        OperationResult<List<StorageItemInfo>> GetRecentlyAccessedDocuments(string documentTypeFilter, string operationId = null);

        OperationResult<List<StorageItemInfo>> GetRecentlyAddedDocuments(string documentTypeFilter, string operationId = null);

        OperationResult<List<StorageItemInfo>> GetRecentlyEditedDocuments(string documentTypeFilter, string operationId = null);

        OperationResult<List<StorageItemInfo>> GetRecentlyOpenedDocuments(string documentTypeFilter, string operationId = null);

        #region Web Preferences
        /// <summary>
        /// Workspace preference lists are scoped by cabinet id and, unlike the recent-document
        /// calls, take no operationId.
        /// </summary>
        OperationResult<List<StorageItemInfo>> GetFavoriteWorkspaces(string cabinetId);

        OperationResult<List<StorageItemInfo>> GetRecentWorkspaces(string cabinetId);
        #endregion
        #endregion

        /// <summary>
        /// Paged listing: the caller supplies a skipToken and a foldersOnly flag, and the result
        /// pairs a string with the items; Search and GetWorkspaceContent share this shape.
        /// </summary>
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetQueryContent(StorageItemInfo storageItem, string documentTypeFilter, string skipToken, bool foldersOnly, string operationId = null);

        /// <summary>
        /// Scoped to one cabinet and driven by a SearchRequest, adding documentTypeFilter to the
        /// paging parameters used by GetQueryContent.
        /// </summary>
        OperationResult<Tuple<string, List<StorageItemInfo>>> Search(string cabinetId, SearchRequest searchRequest, string skipToken, bool foldersOnly, string documentTypeFilter,
                    string operationId = null);

        /// <summary>
        /// Retrieve the lookup values for the supplied parentAttributeValue
        /// old signature of the method, should left for bw compatibility with NDP
        /// </summary>
        /// <param name="repositoryId">The repository to retrieve the lookups for</param>
        /// <param name="attributeId">The attribute to retrieve the lookups for</param>
        /// <param name="parentAttributeValue">The parent value to retrieve the lookup for, can be null</param>
        /// <param name="filter">A matching filter to limit the lookup results to, can be null</param>
        /// <param name="page">which page of lookups to retrieve, for large result sets.  The page size is fixed unless orderBy is local</param>
        /// <param name="orderBy">Whether to order results by name or to leave them in the order they were aquired, defaults to null</param>
        /// <param name="includeClosedItems">Whether to include closed items or to leave them out, default to false</param>
        /// <param name="operationId">Optional operation id to cancel the call</param>
        /// <returns>The list of lookup results</returns>
        OperationResult<List<LookupItem>> GetLookups(string repositoryId, int attributeId, string parentAttributeValue, string filter, int page, NdLookupOrderByType? orderBy = null,
            bool includeClosedItems = false, string operationId = null);

        /// <summary>
        /// Overload without a page number: it takes lookupCount, defaulting to 0. Here orderBy
        /// comes before lookupCount, while the paged overload puts page before orderBy, so
        /// positional callers must match the intended overload.
        /// </summary>
        OperationResult<List<LookupItem>> GetLookups(string repositoryId, int attributeId, string parentAttributeValue, string filter,
            NdLookupOrderByType? orderBy = null, int lookupCount = 0, bool includeClosedItems = false, string operationId = null);

        /// <summary>
        /// Resolves a single LookupItem by its value instead of listing; it takes no filter, paging
        /// or operationId.
        /// </summary>
        OperationResult<LookupItem> GetLookupItem(string repositoryId, int attributeId, string parentAttributeValue, string value);

        /// <summary>
        /// The whole version list accepts an operationId, while a single version's information is
        /// fetched only by document id and version number.
        /// </summary>
        OperationResult<NdVersionList> GetVersionsList(string documentId, string operationId = null);

        OperationResult<NdVersionInformation> GetVersionInfo(string documentId, int versionNumber);

        /// <summary>
        /// SetOfficialVersion and UpdateVersionDescription both return an NdDocumentStat for the
        /// document id passed in.
        /// </summary>
        OperationResult<NdDocumentStat> SetOfficialVersion(string id, int version);

        /// <summary>
        /// versionNumber defaults to null, leaving the version unspecified.
        /// </summary>
        OperationResult<DocumentInfo> GetDocumentInfo(string id, int? versionNumber = null);

        OperationResult<NdDocumentStat> UpdateVersionDescription(string documentId, int versionNumber, string description);
        
        /// <summary>
        /// Recent locations are written with this void call and read back as a list by
        /// GetRecentLocations.
        /// </summary>
        void UpdateRecentLocation(RecentLocationStorageInfo item, string operationId = null);

        OperationResult<List<RecentLocationStorageInfo>> GetRecentLocations();
        
        /// <summary>
        /// The only member here marked ExecuteOffline; it reads suggested recent locations for an
        /// email address, and UpdateSuggestiveRecentLocation writes one for the same kind of
        /// address.
        /// </summary>
        [ExecuteOffline]
        OperationResult<List<RecentLocationStorageInfo>> GetSuggestiveRecentLocationsForEmailAddress(string emailAddress);

        void UpdateSuggestiveRecentLocation(RecentLocationStorageInfo recentLocationInfo, string emailAddress);

        /// <summary>
        /// Saving and loading dialog view properties both take a view type name string, so a round
        /// trip must use the same name.
        /// </summary>
        void SaveDialogViewProperties(string viewTypeName, DialogVisualParameters dialogVisualParameters);

        DialogVisualParameters LoadDialogViewProperties(string viewTypeName);

        #region Email Attachments
        /// <summary>
        /// Lists NdAttachment items for an id, with an optional operationId.
        /// </summary>
        OperationResult<List<NdAttachment>> GetAttachments(string id, string operationId = null);
        #endregion

        /// <summary>
        /// Advanced search properties are per cabinet: loading returns an OperationResult, saving
        /// returns void.
        /// </summary>
        OperationResult<AdvancedSearchParameters> LoadAdvancedSearchProperties(string cabinetId);

        void SaveAdvancedSearchProperties(string cabinetId, AdvancedSearchParameters advancedSearchParameters);

        /// <summary>
        /// Default search cabinet and default navigation location follow one pattern: the setter
        /// returns void and the getter wraps the value in an OperationResult.
        /// </summary>
        void SetDefaultSearchCabinet(SearchCabinetInfo searchCabinetInfo);

        OperationResult<SearchCabinetInfo> GetDefaultSearchCabinet();

        void SetDefaultNavigationLocation(string navigationLocation);

        OperationResult<string> GetDefaultNavigationLocation();

        /// <summary>
        /// SetMyDefaultSortScope stores useSortByKey, and IsDefaultSortByKey reads a bool back.
        /// </summary>
        OperationResult SetMyDefaultSortScope(bool useSortByKey);

        OperationResult<bool> IsDefaultSortByKey();

        #region Workspace-related commands
        /// <summary>
        /// Same paging shape as GetQueryContent, plus a WorkspacesViewTypes value selecting the
        /// workspace view.
        /// </summary>
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetWorkspaceContent(StorageItemInfo storageItem, string documentTypeFilter, string skipToken, bool foldersOnly,
                    WorkspacesViewTypes viewType, string operationId = null);

        // Cancelation method
        void CancelOperation(string operationId);

        /// <summary>
        /// Takes a folder name, a parent location and a cabinet id, and returns a StorageItemInfo.
        /// </summary>
        OperationResult<StorageItemInfo> CreateFolder(string folderName, StorageItemInfo locationInfo, string cabinetId);

        #endregion


        #region Save Dialog-related Commands
        /// <summary>
        /// Same signature as GetItemPermissions on IEchoingServiceAdapter.
        /// </summary>
        OperationResult<List<NdDocumentPermission>> GetItemPermissions(StorageItemInfo itemInfo);
        #endregion

        /// <summary>
        /// Matches CreateDocumentCopy on IEchoingServiceAdapter; documentVersion defaults to null.
        /// </summary>
        OperationResult<StorageItemInfo> CreateDocumentCopy(StorageItemInfo filingContainer, List<ProfileAttribute> attributes,
            string documentId, string documentName, int? documentVersion = null);

        #region Email Locations
        /// <summary>
        /// Email location metadata is addressed by email id throughout: saved as a LocationModel
        /// list, read as an ObtainEmailLocationsResult rather than an OperationResult, and deleted
        /// by the same id.
        /// </summary>
        void SaveEmailLocationsMetadata(string emailId, List<LocationModel> locationsMetadata);

        ObtainEmailLocationsResult GetEmailLocationsMetadata(string emailId);
        
        void DeleteEmailLocationsMetadata(string emailId);
        #endregion

        /// <summary>
        /// The view's column settings come wrapped in an OperationResult, while
        /// GetDefaultColumnsForView returns a plain list.
        /// </summary>
        OperationResult<List<CustomProfileColumnInfo>> GetColumnsSettingForView();

        List<CustomProfileColumnInfo> GetDefaultColumnsForView();

        /// <summary>
        /// Same signature as GetCurrentUserId on IEchoingServiceAdapter.
        /// </summary>
        OperationResult<string> GetCurrentUserId();

        #region Databases
        /// <summary>
        /// Repositories are listed first, then cabinets for a given parent repository id.
        /// </summary>
        OperationResult<List<StorageItemInfo>> GetRepositories();

        OperationResult<List<StorageItemInfo>> GetCabinets(string parentRepositoryId);
        #endregion

        /// <summary>
        /// Looks up retained profile attributes by email address and location id, returning an
        /// NdProfileTemplate.
        /// </summary>
        OperationResult<NdProfileTemplate> GetLocationRetainedAttributes(string emailAddress, string locationId);

        /// <summary>
        /// Takes an email address, workspace attribute values and a cabinet id, and returns a
        /// RecentLocationStorageInfo.
        /// </summary>
        OperationResult<RecentLocationStorageInfo> GetLastSuggestedWorkspace(string emailAddress,
            List<ProfileAttributeValue> workspaceAttributes, string cabinetId);
    }
}

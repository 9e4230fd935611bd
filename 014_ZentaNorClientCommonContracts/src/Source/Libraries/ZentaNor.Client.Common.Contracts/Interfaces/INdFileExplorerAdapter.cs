using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Search;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using System.Collections.Generic;
using ContainerPermission = ZentaNor.Rest.Contracts.Models.V2.ContainerPermission;
using PublicApi = ZentaNor.Rest.Contracts.Enums.V2;
using SecuredLinkModel = ZentaNor.Rest.Contracts.Models.V1.SecuredLinkModel;
using SearchRequest = ZentaNor.Client.Common.Contracts.Models.SearchRequest;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
	/// <summary>
	/// The file explorer adapter interface.
	/// </summary>
	public interface INdFileExplorerAdapter : IAreaAwareClass
	{
		/// <summary>
		/// Copies the document link to clipboard.
		/// </summary>
		/// <param name="documentId">The document identifier.</param>
		/// <param name="version">The version.</param>
		void CopyDocumentLinkToClipboard(string documentId, int? version = null);

		/// <summary>
		/// Copies the container link to clipboard.
		/// </summary>
		/// <param name="containerId">The container identifier.</param>
		/// <param name="containerType">Type of the container.</param>
		void CopyContainerLinkToClipboard(string containerId, StorageItemType containerType);

		/// <summary>
		/// Gets the container link.
		/// </summary>
		/// <param name="containerId">The container identifier.</param>
		/// <param name="containerType">Type of the container.</param>
		/// <returns></returns>
		string GetContainerLink(string containerId, StorageItemType containerType);

		/// <summary>
		/// Copies the group link to clopboard.
		/// </summary>
		/// <param name="documentIds">The document ids.</param>
		void CopyGroupLinkToClopboard(IEnumerable<string> documentIds);

		/// <summary>
		/// Copies the id, version and URL of the specified document to the clipboard.
		/// </summary>
		/// <param name="id">The document identifier.</param>
		void CopyDocumentIdToClipboard(string id);

		/// <summary>
		/// Copies the id and URL of the specified container to the clipboard.
		/// </summary>
		/// <param name="id">The container identifier.</param>
		void CopyContainerIdToClipboard(string id);

		/// <summary>
		/// Copies the mutliple documents ids to clipboard given as comma-separated ids.
		/// </summary>
		/// <param name="ids">The ids.</param>
		void CopyMultipleDocumentsIdsToClipboard(string ids);

		/// <summary>
		/// Gets the item path.
		/// </summary>
		/// <param name="storageItem">The storage item.</param>
		/// <returns>List of <see cref="NdPathItem" /></returns>
		OperationResult<List<NdPathItem>> GetItemPath(StorageItemInfo storageItem);

		/// <summary>
		/// Gets all the directories belonging to the specified parent directory.
		/// </summary>
		/// <param name="parentDirectory">The parent directory.</param>
		/// <returns>List of <see cref="StorageItemInfo" /></returns>
		OperationResult<List<StorageItemInfo>> GetDirectories(StorageItemInfo parentDirectory);

		/// <summary>
		/// Gets the home content.
		/// </summary>
		/// <param name="documentTypeFilter">The document type filter.</param>
		/// <returns>List of <see cref="StorageItemInfo"/> by <see cref="PublicApi.ReportType"/></returns>
		OperationResult<List<System.Tuple<string, List<StorageItemInfo>>>> GetHomeContent(string documentTypeFilter);

		/// <summary>
		/// Gets the recently accessed documents.
		/// </summary>
		/// <param name="documentTypeFilter">The document type filter.</param>
		/// <param name="loadEmailAttributes">if set to <c>true</c> [load email attributes].</param>
		/// <param name="sortingInfo">The sorting information.</param>
		/// <param name="skiptoken">The skiptoken.</param>
		/// <param name="operationId">The operation identifier.</param>
		/// <returns>List of <see cref="StorageItemInfo" /></returns>
		OperationResult<System.Tuple<string, List<StorageItemInfo>>> GetRecentlyAccessedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken, string operationId);

		/// <summary>
		/// Gets the recently added documents.
		/// </summary>
		/// <param name="documentTypeFilter">The document type filter.</param>
		/// <param name="loadEmailAttributes">if set to <c>true</c> [load email attributes].</param>
		/// <param name="sortingInfo">The sorting information.</param>
		/// <param name="skiptoken">The skiptoken.</param>
		/// <param name="operationId">The operation identifier.</param>
		/// <returns>List of <see cref="StorageItemInfo" /></returns>
		OperationResult<System.Tuple<string, List<StorageItemInfo>>> GetRecentlyAddedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken, string operationId);

		/// <summary>
		/// Gets the recently edited documents.
		/// </summary>
		/// <param name="documentTypeFilter">The document type filter.</param>
		/// <param name="loadEmailAttributes">if set to <c>true</c> [load email attributes].</param>
		/// <param name="sortingInfo">The sorting information.</param>
		/// <param name="skiptoken">The skiptoken.</param>
		/// <param name="operationId">The operation identifier.</param>
		/// <returns>List of <see cref="StorageItemInfo" /></returns>
		OperationResult<System.Tuple<string, List<StorageItemInfo>>> GetRecentlyEditedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken, string operationId);

		/// <summary>
		/// Gets the recently opened documents.
		/// </summary>
		/// <param name="documentTypeFilter">The document type filter.</param>
		/// <param name="loadEmailAttributes">if set to <c>true</c> [load email attributes].</param>
		/// <param name="sortingInfo">The sorting information.</param>
		/// <param name="skiptoken">The skiptoken.</param>
		/// <param name="operationId">The operation identifier.</param>
		/// <returns>List of <see cref="StorageItemInfo" /></returns>
		OperationResult<System.Tuple<string, List<StorageItemInfo>>> GetRecentlyOpenedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken, string operationId);

		/// <summary>
		/// Gets the favorite workspaces.
		/// </summary>
		/// <param name="cabinetId">The cabinet identifier.</param>
		/// <returns>List of <see cref="StorageItemInfo"/></returns>
		OperationResult<List<StorageItemInfo>> GetFavoriteWorkspaces(string cabinetId);

		/// <summary>
		/// Gets the recent workspaces.
		/// </summary>
		/// <param name="cabinetId">The cabinet identifier.</param>
		/// <returns>List of <see cref="StorageItemInfo"/></returns>
		OperationResult<List<StorageItemInfo>> GetRecentWorkspaces(string cabinetId);

		/// <summary>
		/// Gets the query content.
		/// </summary>
		/// <param name="storageItem">The storage item.</param>
		/// <param name="documentTypeFilter">The document type filter.</param>
		/// <param name="loadEmailAttributes">Indicates that e-mail information should be loaded</param>
		/// <param name="foldersOnly">If set to <c>true</c> show only folders.</param>
		/// <param name="sortingInfo">The sorting information.</param>
		/// <param name="skipToken">The skip token.</param>
		/// <param name="operationId">The operation identifier.</param>
		/// <returns>List of <see cref="StorageItemInfo" /></returns>
		OperationResult<System.Tuple<string, List<StorageItemInfo>>> GetQueryContent(StorageItemInfo storageItem, string documentTypeFilter, bool loadEmailAttributes, bool foldersOnly, SortingInfo sortingInfo, string skipToken, string operationId);

		/// <summary>
		/// Performs search based on a query and an optional document container.
		/// </summary>
		/// <param name="searchRequest">The search request.</param>
		/// <param name="foldersOnly">if set to <c>true</c> [folders only].</param>
		/// <param name="documentTypeFilter">The document type filter.</param>
		/// <param name="loadEmailAttributes">Indicates that e-mail information should be loaded</param>
		/// <param name="sortingInfo">The sorting information.</param>
		/// <param name="skipToken">The skip token.</param>
		/// <param name="operationId">The operation identifier.</param>
		/// <returns></returns>
		OperationResult<System.Tuple<string, List<StorageItemInfo>>> Search(SearchRequest searchRequest, bool foldersOnly, string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skipToken, string operationId);

		/// <summary>
		/// Gets the lookups.
		/// </summary>
		/// <param name="repositoryId">The repository identifier.</param>
		/// <param name="attributeId">The attribute identifier.</param>
		/// <param name="parentAttributeValue">The parent attribute value.</param>
		/// <param name="filter">The filter.</param>
		/// <param name="page">The page.</param>
		/// <param name="orderBy">The order by type.</param>
		/// <param name="includeClosedItems">Indicates whether to include closed items or not</param>
		/// <returns>List of <see cref="LookupItem" /></returns>
		OperationResult<List<LookupItem>> GetLookups(string repositoryId, int attributeId, string parentAttributeValue, string filter, int page, NdLookupOrderByType? orderBy = default, bool includeClosedItems = false, string operationId = null);

		/// <summary>
		/// Gets the lookups.
		/// </summary>
		/// <param name="repositoryId">The repository identifier.</param>
		/// <param name="attributeId">The attribute identifier.</param>
		/// <param name="parentAttributeValue">The parent attribute value.</param>
		/// <param name="filter">The filter.</param>
		/// <param name="orderBy">The order by type.</param>
		/// <param name="lookupCount">The amount of lookups to take.</param>
		/// <param name="includeClosedItems">Indicates whether to include closed items or not</param>
		/// <returns>List of <see cref="LookupItem" /></returns>
        OperationResult<List<LookupItem>> GetLookups(string repositoryId, int attributeId, string parentAttributeValue, string filter, NdLookupOrderByType? orderBy = default, int lookupCount = default, bool includeClosedItems = false, string operationId = null);

		/// <summary>
		/// Gets the lookup item by value.
		/// </summary>
		/// <param name="repositoryId">The repository identifier.</param>
		/// <param name="attributeId">The attribute identifier.</param>
		/// <param name="parentAttributeValue">The parent attribute value.</param>
		/// <param name="value">The value.</param>
		/// <returns>
		/// The <see cref="LookupItem" />.
		/// </returns>
		OperationResult<LookupItem> GetLookupItem(string repositoryId, int attributeId, string parentAttributeValue, string value);

		/// <summary>
		/// Gets the versions list.
		/// </summary>
		/// <param name="documentId">The document identifier.</param>
		/// <param name="operationId">The operation identifier.</param>
		/// <returns>
		/// Versions list.
		/// </returns>
		OperationResult<NdVersionList> GetVersionsList(string documentId, string operationId = null);

		/// <summary>
		/// Gets the version information.
		/// </summary>
		/// <param name="documentId">The document identifier.</param>
		/// <param name="versionNumber">The version number.</param>
		/// <param name="clearCache">Determines whether cache should be cleared.</param>
		/// <returns>
		/// The <see cref="NdVersionInformation" />.
		/// </returns>
		OperationResult<NdVersionInformation> GetVersionInfo(string documentId, int versionNumber, bool clearCache = false);

		/// <summary>
		/// Sets the official version.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <param name="version">The version.</param>
		/// <returns>Result as <see cref="NdDocumentStat"/></returns>
		OperationResult<NdDocumentStat> SetOfficialVersion(string id, int version);

		/// <summary>
		/// Gets the document information.
		/// </summary>
		/// <param name="id">The document Id</param>
		/// <param name="versionNumber">The version number of document, if versionNumber is null then the RetrieveDocument means that only the profile about the document is retrieved</param>
		/// <param name="optionalAttributes">Defines the optional attributes which are requested along with profile fields </param>
		/// <param name="isVersionSpecific">Determines if attributes should be version specific</param>
		/// <param name="checkDocumentOrVersionIsDeleted">Determines whether version specific or document specific delete check should be performed</param>
		/// <param name="operationId">The operation Id</param>
		/// <returns>Document Info object represents the ZentaNor version of the uploaded documents</returns>
		OperationResult<DocumentInfo> GetDocumentInfo(string id, int? versionNumber = default, List<PublicApi.OptionalAttributes> optionalAttributes = null, bool isVersionSpecific = true, bool checkDocumentOrVersionIsDeleted = false, string operationId = null);

		/// <summary>
		/// Updates the version information.
		/// </summary>
		/// <param name="documentId">The document identifier.</param>
		/// <param name="versionNumber">The version number.</param>
		/// <param name="description">The description.</param>
		/// <param name="versionName">Name of the version.</param>
		/// <returns></returns>
		OperationResult<NdDocumentStat> UpdateVersionInfo(string documentId, int versionNumber, string description, string versionName = null);

		/// <summary>
		/// Promotes an older version of a document to latest.
		/// </summary>
		/// <param name="id">The document identifier.</param>
		/// <param name="latestVersionNumber">The latest version number.</param>
		/// <param name="optionalAttributes">Optional attributes</param>
		/// <returns>DocumentInfo</returns>
		OperationResult<DocumentInfo> Promote(string id, int latestVersionNumber, List<PublicApi.OptionalAttributes> optionalAttributes = default);

		/// <summary>
		/// Demotes latest document version to previous.
		/// </summary>
		/// <param name="id">The document identifier.</param>
		/// <param name="latestVersionNumber">The latest version number.</param>
		/// <param name="optionalAttributes">Optional attributes</param>
		/// <returns>DocumentInfo</returns>
		OperationResult<DocumentInfo> Demote(string id, int latestVersionNumber, List<PublicApi.OptionalAttributes> optionalAttributes = default);

		/// <summary>
		/// Interpret when the location clicked has been because someone wanted to interpret the selection has that one instead of specifying 
		/// another one by having clicked on the target folder
		/// </summary>
		/// <param name="item">StorageItemInfo</param>
		/// <param name="operationId">The operation identifier.</param>
		void UpdateRecentLocation(RecentLocationStorageInfo item, string operationId = null);

		/// <summary>
		/// Recent locations list.
		/// </summary>
		/// <returns></returns>
		OperationResult<List<RecentLocationStorageInfo>> GetRecentLocations();

		/// <summary>
		/// Gets the suggestive recent locations.
		/// </summary>
		/// <param name="emailAddress">Emails address</param>
		/// <returns></returns>
		[ExecuteOffline]
		OperationResult<List<RecentLocationStorageInfo>> GetSuggestiveRecentLocationsForEmailAddress(string emailAddress);

		/// <summary>
		/// Updates the suggestive recent location.
		/// </summary>
		/// <param name="recentLocationInfo">The recent location information.</param>
		/// <param name="saveLocationWithProfile">if set to <c>true</c> [save location with profile].</param>
		/// <param name="emailAddress">The email address.</param>
		void UpdateSuggestiveRecentLocation(RecentLocationStorageInfo recentLocationInfo, bool saveLocationWithProfile, string emailAddress);

		/// <summary>
		/// Deletes the suggested recent location.
		/// </summary>
		/// <param name="id">The id of the item.</param>
		void DeleteSuggestedRecentLocation(string id);

		/// <summary>
		/// Saves the dialog view properties.
		/// </summary>
		/// <param name="viewTypeName">AssemblyQualifiedName of type</param>
		/// <param name="dialogVisualParameters">Dialog visual parameters</param>
		void SaveDialogViewProperties(string viewTypeName, DialogVisualParameters dialogVisualParameters);

		/// <summary>
		/// Loads the saved dialog view position.
		/// </summary>
		/// <param name="viewTypeName">AssemblyQualifiedName of type</param>
		DialogVisualParameters LoadDialogViewProperties(string viewTypeName);

		/// <summary>
		/// Get all attachments of a document.
		/// </summary>
		/// <param name="id">The document Id</param>
		/// <param name="operationId">The operation Id</param>
		OperationResult<List<DocumentAttachment>> GetAttachments(string id, string operationId = null);

		/// <summary>
		/// Loads the saved parameters for Advanced search
		/// </summary>
		/// <param name="cabinetId">The cabinetId</param>
		/// <returns><see cref="AdvancedSearchParameters"/></returns>
		OperationResult<AdvancedSearchParameters> LoadAdvancedSearchProperties(string cabinetId);

		/// <summary>
		/// Saves the profile view properties for Advanced Search.
		/// </summary>
		/// <param name="cabinetId">The cabinetId</param>
		/// <param name="advancedSearchParameters">Parameters for Advanced Search</param>
		void SaveAdvancedSearchProperties(string cabinetId, AdvancedSearchParameters advancedSearchParameters);

		/// <summary>
		/// Saves the default location of file explorer browser.
		/// </summary>
		/// <param name="navigationLocation">Possible Values: Workspaces or Cabinets</param>
		void SetDefaultNavigationLocation(string navigationLocation);

		/// <summary>
		/// Gets the default navigation location.
		/// </summary>
		/// <returns>The navigation location</returns>
		OperationResult<string> GetDefaultNavigationLocation();

		/// <summary>
		/// Toggles the Default Sort Scope for the current user
		/// </summary>
		/// <param name="useSortByKey">True if we want to use Sort by key otherwise false</param>
		/// <returns></returns>
		OperationResult SetMyDefaultSortScope(bool useSortByKey);

		/// <summary>
		/// Returns true if user has key based sort
		/// </summary>
		/// <returns></returns>
		OperationResult<bool> IsDefaultSortByKey();

		/// <summary>
		/// Gets the workspace content.
		/// </summary>
		/// <param name="storageItem">The storage item.</param>
		/// <param name="documentTypeFilter">The document type filter.</param>
		/// <param name="loadEmailAttributes">Indicates that e-mail information should be loaded</param>
		/// <param name="foldersOnly">if set to <c>true</c> [folders only].</param>
		/// <param name="viewType">The view type.</param>
		/// <param name="sortingInfo">The sorting information.</param>
		/// <param name="skipToken">The skip token.</param>
		/// <param name="operationId">The operation identifier.</param>
		OperationResult<System.Tuple<string, List<StorageItemInfo>>> GetWorkspaceContent(StorageItemInfo storageItem, string documentTypeFilter, bool loadEmailAttributes, bool foldersOnly, WorkspacesViewTypes viewType, SortingInfo sortingInfo, string skipToken, string operationId);

		/// <summary>
		/// Cancels the operation.
		/// </summary>
		/// <param name="operationId">The operation identifier.</param>
		void CancelOperation(string operationId);

		/// <summary>
		/// Creates the new folder.
		/// </summary>
		/// <param name="folderName">Name of the folder.</param>
		/// <param name="locationInfo">The location information.</param>
		/// <param name="cabinetId">The cabinet identifier.</param>
		OperationResult<StorageItemInfo> CreateFolder(string folderName, StorageItemInfo locationInfo, string cabinetId);

		/// <summary>
		/// Gets the item permissions.
		/// </summary>
		/// <param name="itemInfo">The storage item information.</param>
		/// <returns>Document permissions</returns>
		OperationResult<List<NdDocumentPermission>> GetItemPermissions(StorageItemInfo itemInfo);

		/// <summary>
		/// Creates the document copy.
		/// </summary>
		/// <param name="copyDocumentRequestData">The request data for the document copy.</param>
		/// <returns>The operation result of the document copy activity including the saved document ID.</returns>
		OperationResult<StorageItemInfo> CreateDocumentCopy(CopyDocumentRequestData copyDocumentRequestData);

		/// <summary>
		/// Saves the email locations metadata.
		/// </summary>
		/// <param name="emailId">The Email Id.</param>
		/// <param name="locationsMetadata">The locations metadata.</param>
		/// <param name="treatAsOutgoing">Only for internal emails</param>
		void SaveEmailLocationsMetadata(string emailId, List<LocationModel> locationsMetadata, bool treatAsOutgoing);

		/// <summary>
		/// Gets the email locations metadata.
		/// </summary>
		/// <param name="emailId">The Email Id.</param>
		ObtainEmailLocationsResult GetEmailLocationsMetadata(string emailId);

		/// <summary>
		/// Gets the ids of the emails which needs to be saved.
		/// </summary>
		/// <returns>List of email ids.</returns>
		List<string> GetIdsOfEmailsToSave();

		/// <summary>
		/// Deletes the email locations metadata.
		/// </summary>
		/// <param name="emailId">The Email Id.</param>
		void DeleteEmailLocationsMetadata(string emailId);

		/// <summary>
		/// Gets saved user columns profile information assocaited with a specfiic view type.
		/// </summary>
		/// <param name="customColumnsViewType">Type of the custom columns view.</param>
		/// <param name="versionCustomColumnType">Type of the version custom column.</param>
		/// <param name="includePathColumn">Indicates if we want to include path column in App settings</param>
		OperationResult<List<CustomProfileColumnInfo>> GetColumnsSettingForView(CustomColumnsViewType customColumnsViewType, VersionCustomColumnType versionCustomColumnType, bool includePathColumn = false);

		/// <summary>
		/// Gets the default column for the specific view.
		/// </summary>
		/// <param name="customColumnsViewType">Type of the custom columns view.</param>
		/// <param name="versionCustomColumnType">Type of the version custom column.</param>
		/// <param name="includePathColumn">Indicates if we want to include path column in App settings</param>
		List<CustomProfileColumnInfo> GetDefaultColumnsForView(CustomColumnsViewType customColumnsViewType, VersionCustomColumnType versionCustomColumnType, bool includePathColumn = false);

		/// <summary>
		/// Gets the logged user id.
		/// </summary>
		OperationResult<string> GetCurrentUserId();

		/// <summary>
		/// Gets the current user membership.
		/// </summary>
		/// <param name="operationId">The operation selection</param>
		OperationResult<MembershipModel> GetMembership(string operationId = null);

		/// <summary>
		/// Gets the repositories.
		/// </summary>
		OperationResult<List<StorageItemInfo>> GetRepositories();

		/// <summary>
		/// Gets the cabinets from a repository
		/// </summary>
		/// <param name="parentRepositoryId">Parent Repository Id</param>
		OperationResult<List<StorageItemInfo>> GetCabinets(string parentRepositoryId);

		/// <summary>
		/// Gets the location retained attributes.
		/// </summary>
		/// <param name="emailAddress">The mail sender.</param>
		/// <param name="locationId">The location previous name ad.</param>
		OperationResult<NdProfileTemplate> GetLocationRetainedAttributes(string emailAddress, string locationId);

		/// <summary>
		/// Return suggested location with name.
		/// </summary>
		/// <param name="emailAddress">The email address.</param>
		/// <param name="workspaceAttributes">The workspace attributes.</param>
		/// <param name="cabinetId">The cabinet ad.</param>
		OperationResult<RecentLocationStorageInfo> GetLastSuggestedWorkspace(string emailAddress, List<ProfileAttributeValue> workspaceAttributes, string cabinetId);

		/// <summary>
		/// Determines whether extended services cabinet with workspaces in it exists.
		/// It returns false, in both cases when there is no extended cabinet and when extended cabinet doesn't contain
		/// any workspaces
		/// </summary>
		OperationResult<bool> CheckForCabinetWithWorkspaces();

		/// <summary>
		/// Gets the current user primary cabinet Id
		/// </summary>
		OperationResult<string> GetCurrentUserPrimaryCabinetId();

		/// <summary>
		/// Registers document history actions when the document is share with copy
		/// </summary>
		/// <param name="documentId">the document Id</param>
		/// <param name="documentVersion">The document Verison (optional)</param>
		/// <param name="historyAction">The history action to be sent</param>
		void RegisterDocumentEmailCopyAction(string documentId, int? documentVersion, string historyAction);

		/// <summary>
		/// Registers document history actions when the document is share with link
		/// </summary>
		/// <param name="documentId">The document Id </param>
		/// <param name="historyAction">The history action to be sent</param>
		void RegisterDocumentEmailLinkAction(string documentId, string historyAction);

		/// <summary>
		/// Gets the outlook document list panel visual parameters.
		/// </summary>
		OutlookDocumentListPanelVisualParameters GetOutlookDocumentListVisualParameters();

		/// <summary>
		/// saves Outlook Document List Parameters.
		/// </summary>
		/// <param name="param">The param.</param>
		void SaveOutlookDocumentListParameters(OutlookDocumentListPanelVisualParameters param);

		/// <summary>
		/// Gets the extensions that could be open from ZentaNor.
		/// </summary>
		/// <returns>List of strings</returns>
		List<string> GetAllAvailableForOpeningExtensions();

		/// <summary>
		/// Gets the SearchInfo from specified sub container microservice for specified <paramref name="containerId"/>.
		/// </summary>
		/// <returns>The result with SearchInfo</returns>
		OperationResult<SubContainersSearchInfo> GetSubContainersSearchInfo(string containerId, string operationId = null);

		/// <summary>
		/// Gets the cabinet instance for a particular StorageTiem
		/// </summary>
		/// <param name="model">The model</param>
		OperationResult<CabinetInfo> GetItemCabinet(StorageItemInfo model);

		/// <summary>
		/// Gets document containers info i.e cabinet related information for document
		/// </summary>
		/// <param name="documentId">The Document Identifier</param> 
		OperationResult<List<DocumentContainer>> GetDocumenContainers(string documentId);

		/// <summary>
		/// Returns short info about specified <paramref name="count"/> of last processed DocumentVersions
		/// </summary>
		/// <param name="count">Count of versions to be returned.</param>
		/// <returns>List of <see cref="DocumentVersionShortInfo"/></returns>
		List<DocumentVersionShortInfo> GetTopProcessedVersionsInfo(int count);

		/// <summary>
		/// Gets collaboration spaces related to cabinet
		/// </summary>
		/// <param name="cabinetId">The cabinet identifier.</param>
		/// <param name="count">Page count</param>
		/// <param name="skipToken">The skip token.</param>
		/// <param name="sortingInfo">The sorting information.</param>
		/// <param name="operationId">The operation identifier.</param>
		/// <returns>List of collaboration spaces</returns>
		OperationResult<System.Tuple<string, List<StorageItemInfo>>> GetCollaborationSpaces(string cabinetId, int count, string skipToken = null, SortingInfo sortingInfo = null, string operationId = null);

		/// <summary>
		/// Retrieves the lisf of all document stacks and optionally mru index based on provided <paramref name="id"/>
		/// </summary>
		/// <param name="id">The id</param>
		OperationResult<LocationsTree> GetDocumentLocationsTree(string id);

		/// <summary>
		/// Checks if user has no access to specified with <paramref name="containerId"/> container.
		/// </summary>
		/// <param name="containerId">Identifier of the container to check for authorization.</param>
		/// <param name="operationId">The operation identifier.</param>
		/// <returns>The ContainerPermission</returns>
		OperationResult<ContainerPermission> GetUserPermission(string containerId, string operationId = null);

		/// <summary>
		/// Retrieves the doc service region. Needed for some calls to services when we don't know the region the document is stored
		/// </summary>
		/// <param name="documentId">The document Id</param>
		OperationResult<string> GetDocumentServiceRegion(string documentId);

		/// <summary>
		/// Gets the flex store locations for repository
		/// </summary>
		/// <param name="repositoryId">The repository id</param>
		/// <param name="operationId">The id of operation</param>
		OperationResult<List<FlexStoreLocationInfo>> GetFlexStoreLocations(string repositoryId, string operationId = null);

		/// <summary>
		/// Tries to get Auto/Prompt save option from IDE service
		/// </summary>
		EmailSelectedSaveTypes? GetOutlookQuickSelectionRule();

		/// <summary>
		/// Gets the secured external link.
		/// </summary>
		/// <param name="documentId">The document identifier.</param>
		/// <param name="password">The password.</param>
		/// <param name="expirationDate">The expiration date.</param>
		/// <param name="download">if set to <c>true</c> [download].</param>
		/// <param name="version">The version.</param>
		/// <param name="lock">if set to <c>true</c> [lock].</param>
		/// <param name="notifyMe">if set to <c>true</c> [notify me].</param>
		OperationResult<SecuredLinkModel> GetSecuredLink(
			string documentId,
			string password = null,
			System.DateTime? expirationDate = null,
			bool? download = null,
			int? version = null,
			bool? @lock = null,
			bool? notifyMe = null
		);
	}
}

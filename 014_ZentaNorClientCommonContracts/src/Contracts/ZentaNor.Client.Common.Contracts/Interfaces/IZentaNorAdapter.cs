/*
 * Contract for the client's gateway to the document service. It covers browsing repositories,
 * cabinets, workspaces and folders, plus search, reading and writing documents and versions,
 * profiles, permissions, lookups, history logging, favorites and recent items. Most calls return
 * an OperationResult, either bare or wrapping the payload, instead of the payload itself. Many
 * methods take an optional operationId string, and CancelOperation takes the same kind of key.
 * Several listing calls return a Tuple that pairs a string with a list of StorageItemInfo.
 */
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Search;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using DocumentModel = ZentaNor.Rest.Contracts.Models.V2.DocumentModel;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;
using NdSecurityTemplate = ZentaNor.Rest.Client.DTO.NdSecurityTemplate;
using NdUserInfoV2 = ZentaNor.Rest.Client.DTO.NdUserInfo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IZentaNorAdapter
    {
        /// <summary>
        /// Takes a full StorageItemInfo rather than an id, and returns the path as an ordered list
        /// of NdPathItem entries.
        /// </summary>
        OperationResult<List<NdPathItem>> GetItemPath(StorageItemInfo storageItem);
        /// <summary>
        /// Each Tuple in the result pairs a string with its own list of StorageItemInfo, so the
        /// home content comes back as several string-labelled groups.
        /// </summary>
        OperationResult<List<Tuple<string, List<StorageItemInfo>>>> GetHomeContent(string documentTypeFilter, List<int> profileAttributeIdsToLoad);
        /// <summary>
        /// These four recent-document calls have identical signatures and differ only by name. top
        /// is a required count, while skip is a nullable int that can be passed as null.
        /// </summary>
        OperationResult<ListViewResponse> GetRecentlyAccessedDocuments(string documentTypeFilter, bool loadEmailAttributes, List<int> profileAttributeIdsToLoad, int top, SortingInfo sortingInfo, int? skip, string operationId);
        OperationResult<ListViewResponse> GetRecentlyOpenedDocuments(string documentTypeFilter, bool loadEmailAttributes, List<int> profileAttributeIdsToLoad, int top, SortingInfo sortingInfo, int? skip, string operationId);
        OperationResult<ListViewResponse> GetRecentlyAddedDocuments(string documentTypeFilter, bool loadEmailAttributes, List<int> profileAttributeIdsToLoad, int top, SortingInfo sortingInfo, int? skip, string operationId);
        OperationResult<ListViewResponse> GetRecentlyEditedDocuments(string documentTypeFilter, bool loadEmailAttributes, List<int> profileAttributeIdsToLoad, int top, SortingInfo sortingInfo, int? skip, string operationId);
        /// <summary>
        /// GetRepositories takes no arguments, while GetCabinets and GetCabinetFolders each take
        /// the id of a parent item (parentRepositoryId, parentCabinetId).
        /// </summary>
        OperationResult<List<StorageItemInfo>> GetRepositories();
        OperationResult<List<StorageItemInfo>> GetCabinets(string parentRepositoryId);
        OperationResult<List<StorageItemInfo>> GetCabinetFolders(string parentCabinetId);
        /// <summary>
        /// Takes no arguments and wraps a single bool in the OperationResult.
        /// </summary>
        OperationResult<bool> CheckForCabinetWithWorkspaces();
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetWorkspaceContent(string workspaceId, string operationId);
        /// <summary>
        /// Unlike the recent-document calls, this one pages with a string skiptoken instead of an
        /// integer skip and has no top count.
        /// </summary>
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetWorkspaceDocuments(string workspaceId, string documentTypeFilter, bool loadEmailAttributes, List<int> profileAttributeIdsToLoad, SortingInfo sortingInfo, string skiptoken, string operationId);
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetCollaborationSpaceContainers(string collaborationSpaceId, string operationId);
        /// <summary>
        /// containerType tells which kind of StorageItemType containerId refers to, and foldersOnly
        /// is a plain bool switch. All nine parameters are required.
        /// </summary>
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetQueryItemContent(string containerId,
                                                                                  StorageItemType containerType,
                                                                                  bool foldersOnly,
                                                                                  string documentTypeFilter,
                                                                                  bool loadEmailAttributes,
                                                                                  List<int> profileAttributeIdsToLoad,
                                                                                  SortingInfo sortingInfo,
                                                                                  string skipToken,
                                                                                  string operationId);
        /// <summary>
        /// The first nine parameters are required and the remaining eight are optional. A call that
        /// supplies only the nine required arguments leaves performContainerSearch,
        /// searchVersionNames, searchVersionText and loadStandardAttributesOnly false, and
        /// containerId, operationId, attributesToReturn and sortingInfo null. The global:: prefix
        /// resolves FieldQuery from the root namespace, fixing it to the V2 model.
        /// </summary>
        OperationResult<Tuple<string, List<StorageItemInfo>>> Search(string cabinetId,
                                                                     IList<global::ZentaNor.Rest.Contracts.Models.V2.FieldQuery> searchCriteria,
                                                                     IEnumerable<string> filterExtensions,
                                                                     FilterType filterType,
                                                                     bool loadEmailAttributes,
                                                                     string skipToken,
                                                                     int count,
                                                                     List<string> subcontainersForSearch,
                                                                     bool searchSubContainers,
                                                                     string containerId = null,
                                                                     string operationId = null,
                                                                     List<string> attributesToReturn = null,
                                                                     bool performContainerSearch = false,
                                                                     bool searchVersionNames = false,
                                                                     bool searchVersionText = false,
                                                                     bool loadStandardAttributesOnly = false,
                                                                     SortingInfo sortingInfo = null);

        /// <summary>
        /// Returns a list, so a single messageId can produce zero, one or several DocumentInfo
        /// entries.
        /// </summary>
        OperationResult<List<DocumentInfo>> SearchDuplicatedEmail(string cabinetId,
                                                                    string messageId,
                                                                    bool includeEML,
                                                                    List<OptionalAttributes> optionalAttributes,
                                                                    string operationId = null);

        /// <summary>
        /// Only id is required. GetDocumentInfo(id) equals passing version null, clearCache false,
        /// operationId null, getDLPPolicy false, loadLookupValues true, optionalAttributes null,
        /// isVersionSpecific true and checkDocumentOrVersionIsDeleted false.
        /// </summary>
        OperationResult<DocumentInfo> GetDocumentInfo(string id, int? version = null, bool clearCache = false, string operationId = null,
            bool getDLPPolicy = false, bool loadLookupValues = true,
            List<OptionalAttributes> optionalAttributes = null, bool isVersionSpecific = true,
            bool checkDocumentOrVersionIsDeleted = false);

        /// <summary>
        /// versionNumber is a required, non-nullable int here, unlike the optional version of
        /// GetDocumentInfo.
        /// </summary>
        OperationResult<NdVersionInformation> GetVersionInfo(string documentId, int versionNumber, bool clearCache = false);
        /// <summary>
        /// The caller supplies the destination Stream, and the result carries no payload. The
        /// default token equals CancellationToken.None.
        /// </summary>
        OperationResult ReadDocument(string id, int version, Stream documentStream, bool addToRecent, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes no content bytes or stream, unlike CreateMessage. freezeAcl must be passed but may
        /// be null, and addToRecents and allowClosedAttributes default to null.
        /// </summary>
        OperationResult<DocumentInfo> CreateDocument(string fileName,
                                                     bool isCabinetDestination,
                                                     string directoryId,
                                                     ICollection<ProfileAttribute> attributes,
                                                     ICollection<NdDocumentPermission> permissions,
                                                     bool? freezeAcl,
                                                     bool? addToRecents = null,
                                                     bool? allowClosedAttributes = null,
                                                     string operationId = null);

        /// <summary>
        /// Carries the message content as a byte array together with EmailMetadata. addToRecent is
        /// a required non-nullable bool here, while CreateDocument uses an optional bool?
        /// addToRecents.
        /// </summary>
        OperationResult<DocumentInfo> CreateMessage(string fileName,
                                                    bool isCabinetDestination,
                                                    string directoryId,
                                                    ICollection<ProfileAttribute> attributes,
                                                    ICollection<NdDocumentPermission> permissions,
                                                    bool? freezeAcl,
                                                    EmailMetadata messageInfo,
                                                    DateTime? modified,
                                                    byte[] data,
                                                    bool addToRecent,
                                                    bool? allowClosedAttributes = null,
                                                    string operationId = null,
                                                    string currentUser = null);

        /// <summary>
        /// Content is named by the sourceFileName string. Among the optional flags,
        /// checkOutRequired defaults to true and all the others default to false or null.
        /// </summary>
        OperationResult<StorageItemInfo> UpdateDocument(string id, int version, string sourceFileName, DateTime? versionModifiedDate, bool addToRecent, bool persistLastModified,
            bool persistEmail = false, bool checkOutRequired = true, string contentTag = null, string matchContentTag = null, bool contentServerSupported = false, bool setOfficial = false);
        /// <summary>
        /// The return type is the aliased V2 DocumentModel.
        /// </summary>
        OperationResult<DocumentModel> GetDocumentVersionDocumentModel(string id, int versionNumber);
        /// <summary>
        /// version is nullable, and checkOutRequired is a CheckOutState enum, separate from the
        /// bool checkOut that defaults to false. copyContent defaults to true and addToRecent to
        /// null.
        /// </summary>
        OperationResult<StorageItemInfo> CreateDocumentVersion(string id, int? version, string extension, string description, string versionName, bool isOfficial, bool isSubVersion,
                                                               CheckOutState checkOutRequired, bool checkOut = false, bool? addToRecent = null, bool copyContent = true);
        OperationResult<NdDocumentStat> SetOfficialVersion(string id, int version);
        /// <summary>
        /// Container permissions also need the cabinetId; document permissions need only the
        /// document id.
        /// </summary>
        OperationResult SetDocumentPermissions(string id, ICollection<NdDocumentPermission> permissions);
        OperationResult SetContainerPermissions(string cabinetId, string containerId, ICollection<NdDocumentPermission> permissions);
        /// <summary>
        /// A single bool sets the frozen state either way.
        /// </summary>
        OperationResult FreezeUnfreezeDocumentAcl(string documentId, bool isFrozen);
        OperationResult SetDocumentProfile(string id, ICollection<ProfileAttribute> attributes, bool? allowClosedAttributes = null, string operationId = null);
        /// <summary>
        /// Checkin returns a bare result. Checkout also needs an explicit version and returns the
        /// resulting StorageItemInfo.
        /// </summary>
        OperationResult Checkin(string id, string currentUser);
        OperationResult<StorageItemInfo> Checkout(string id, bool addToRecent, int version, string currentUser);
        /// <summary>
        /// Both calls list workspaces for one cabinet, recent and favorite respectively.
        /// </summary>
        OperationResult<List<StorageItemInfo>> GetRecentWorkspaces(string cabinetId);
        OperationResult<List<StorageItemInfo>> GetFavoriteWorkspaces(string cabinetId);
        /// <summary>
        /// id defaults to null.
        /// </summary>
        OperationResult<NdUserInfo> GetUserInfo(string id = null);

        /// <summary>
        /// Same parameters as GetEmailProfileAttributes below; the two differ only by name.
        /// </summary>
        OperationResult<NdDirectoryMetadata> GetProfileAttributes(string id, StorageItemType storageItemType, bool loadDefaultings = false);
        OperationResult<NdDirectoryMetadata> GetEmailProfileAttributes(string id, StorageItemType storageItemType, bool loadDefaultings = false);
        /// <summary>
        /// Takes a full StorageItemInfo, and returns a List, whereas the workspace, folder and
        /// filter permission calls further down return arrays.
        /// </summary>
        OperationResult<List<NdDocumentPermission>> GetItemPermissions(StorageItemInfo itemInfo);
        OperationResult<CabinetInfo> GetCabinetInfo(string id, string operationId = null);
        OperationResult<CabinetMetadata> GetCabinetMetadata(string id, string operationId = null);
        /// <summary>
        /// The two GetLookup overloads differ by the int page inserted before lookupCount.
        /// GetLookup(r, 5, p, f, 2, 50) binds to the second one (page 2, lookupCount 50), because a
        /// non-constant int cannot convert to NdLookupOrderByType?, which sits in that position in
        /// the first overload.
        /// </summary>
        OperationResult<List<LookupItem>> GetLookup(string repositoryId, int attributeId, string parentAttributeValue, string filter, int lookupCount,
            NdLookupOrderByType? orderBy = null, bool includeClosedItems = false, string operationId = null);
        OperationResult<List<LookupItem>> GetLookup(string repositoryId, int attributeId, string parentAttributeValue, string filter, int page, int lookupCount, NdLookupOrderByType? orderBy = null, bool includeClosedItems = false, string operationId = null);
        /// <summary>
        /// Fetches one item by value rather than a filtered list, and can be cancelled through the
        /// token.
        /// </summary>
        OperationResult<LookupItem> GetLookupItem(string repositoryId, int attributeId, string parentAttributeValue, string value, CancellationToken token = default);
        /// <summary>
        /// This call and AddWorkspaceToRecentByProfile identify a workspace by parent and optional
        /// child attribute values. AddWorkspaceToRecent takes a workspaceId instead and returns no
        /// payload.
        /// </summary>
        OperationResult<StorageItemInfo> AddWorkspaceToFavorites(string cabinetId, string parentAttributeValue, string childAttributeValue = null);
        OperationResult AddWorkspaceToRecent(string cabinetId, string workspaceId, string operationId = null);
        OperationResult<StorageItemInfo> AddWorkspaceToRecentByProfile(string cabinetId, string parentAttributeValue, string childAttributeValue = null, string operationId = null);
        /// <summary>
        /// DeleteDocument takes only the id; DeleteDocumentVersion also names a single version
        /// number.
        /// </summary>
        OperationResult DeleteDocument(string id);
        OperationResult DeleteDocumentVersion(string id, int documentVersion);
        /// <summary>
        /// splitAttributeValueToMultiValues defaults to false and loadLookupValues to true.
        /// </summary>
        OperationResult<NdDirectoryMetadata> GetMetadata(string cabinetId, List<NdDocumentAttribute> attributes, bool splitAttributeValueToMultiValues = false, bool loadLookupValues = true, CancellationToken token = default);
        /// <summary>
        /// Takes two attribute lists, the attributes and the location defaults, along with the
        /// cabinet and the location type.
        /// </summary>
        OperationResult<NdDirectoryMetadata> BuildLocationMetadataBasedOnAttributesCollection(
            CabinetInfo cabinetInfo, StorageItemType locationType, List<NdDocumentAttribute> attributes, List<NdDocumentAttribute> locationDefaultAttributes);
        OperationResult<NdVersionList> GetVersionsList(string documentId, string operationId = null);
        OperationResult<NdDocumentStat> UpdateVersionInfo(string documentId, int versionNumber, string description, string versionName = null);
        /// <summary>
        /// Promote and Demote both take the latest version number, and optionalAttributes defaults
        /// to null.
        /// </summary>
        OperationResult<DocumentInfo> Promote(string id, int latestVersionNumber, List<OptionalAttributes> optionalAttributes = null);
        OperationResult<DocumentInfo> Demote(string id, int latestVersionNumber, List<OptionalAttributes> optionalAttributes = null);
        /// <summary>
        /// Container details come in two forms: NdDocumentInformation here, StorageItemInfo below.
        /// </summary>
        OperationResult<NdDocumentInformation> GetContainerInfo(string id, string operationId = null);
        OperationResult<StorageItemInfo> GetContainerStorageItemInfo(string id, string operationId = null);
        /// <summary>
        /// Returns a plain string rather than an OperationResult.
        /// </summary>
        string GetDocumentUrl(string documentId);
        OperationResult<List<DocumentAttachment>> GetAttachments(string id, string operationId = null);
        /// <summary>
        /// Writes attachment content into a caller-supplied Stream, in the same way ReadDocument
        /// does.
        /// </summary>
        OperationResult ReadAttachment(string documentId, string attachmentId, Stream attachmentStream);
        /// <summary>
        /// All seven parameters are required. version is a non-nullable int here, unlike in
        /// CreateDocumentVersion.
        /// </summary>
        OperationResult<StorageItemInfo> CreateAndUploadUnofficialDocumentVersion(string id,
                                                                                  int version,
                                                                                  string extension,
                                                                                  string description,
                                                                                  string sourceFileName,
                                                                                  bool sendProgress,
                                                                                  bool contentServerSupported);
        OperationResult<NdCabinetSettings> GetCabinetSettings(string cabinetId, CancellationToken token = default);
        /// <summary>
        /// containerType says which kind of container directoryId is.
        /// </summary>
        OperationResult FileDocument(StorageItemType containerType, string directoryId, string documentId, string operationId = null);
        /// <summary>
        /// Returns void, so there is no result to inspect.
        /// </summary>
        void CancelOperation(string operationId);
        OperationResult<StorageItemInfo> CreateFolder(string folderName, StorageItemInfo locationInfo, string cabinetId);
        /// <summary>
        /// Returns a plain string rather than an OperationResult.
        /// </summary>
        string TryBuildWorkspaceNavigationPath(NdDirectoryMetadata metadata);
        /// <summary>
        /// The copy request is bundled in CopyDocumentRequestData, with the user name passed
        /// separately.
        /// </summary>
        OperationResult<StorageItemInfo> CreateDocumentCopy(CopyDocumentRequestData copyDocumentRequestData, string userName);
        OperationResult<StorageItemInfo> RenameDocument(string id, string newDocumentName);
        /// <summary>
        /// attachmentType is the only optional parameter and defaults to null.
        /// </summary>
        OperationResult<DocumentAttachment> UpdateDocumentAttachment(string documentId, string attachmentName, string attachmentExtension,
            string attachmentDescription, string sourceFileName, string attachmentType = null);
        /// <summary>
        /// Returns a bare bool rather than an OperationResult.
        /// </summary>
        bool GetDocumentIsEchoState(string user, string documentId);
        /// <summary>
        /// These five log calls return a Task and can be awaited. The opened and print variants
        /// also take a documentVersion; the copied, history and saved variants do not.
        /// </summary>
        Task RegisterDocumentOpenedLogAction(string documentId, string historyAction, int documentVersion);
        Task RegisterDocumentPrintLogAction(string documentId, string historyAction, int documentVersion);
        Task RegisterDocumentCopiedLogAction(string documentId, string historyAction);
        Task RegisterDocumentHistoryAction(string documentId, string historyAction);
        Task RegisterDocumentSavedLogAction(string documentId, string historyAction);
        /// <summary>
        /// The three template and metadata calls each take a cabinetId and an optional operationId.
        /// </summary>
        OperationResult<ShortCabinetMetadata> GetShortCabinetMetadata(string cabinetId, string operationId = null);
        OperationResult<List<NdSecurityTemplate>> GetSecurityTemplates(string cabinetId, string operationId = null);
        OperationResult<List<NdProfileTemplate>> GetProfileTemplates(string cabinetId, string operationId = null);
        /// <summary>
        /// Registering a recent location takes a userId and returns a Task, while
        /// GetRecentLocations takes no arguments.
        /// </summary>
        Task RegisterRecentLocation(string userId, RecentLocationStorageInfo info);
        OperationResult<List<RecentLocationStorageInfo>> GetRecentLocations();
        /// <summary>
        /// Gives a flat NdDocumentLocations result; GetDocumentLocationsTree returns a
        /// LocationsTree instead.
        /// </summary>
        OperationResult<NdDocumentLocations> GetDocumentLocations(string documentId);
        /// <summary>
        /// These three calls return arrays of NdDocumentPermission, one call for each kind of
        /// container.
        /// </summary>
        OperationResult<NdDocumentPermission[]> GetWorkspacePermissions(string workspaceId);
        OperationResult<NdDocumentPermission[]> GetFolderPermissions(string folderId);
        OperationResult<NdDocumentPermission[]> GetFilterPermissions(string filterId);
        /// <summary>
        /// Grant-access information is looked up either by resource id or, in the next call, by
        /// workspace attribute values.
        /// </summary>
        OperationResult<GrantAccessRequestInfo> GetGrantAccessRequestInfo(string resourceId, string operationId = null);
        OperationResult<GrantAccessRequestInfo> GetWorkspaceGrantAccessRequestInfo(string cabinetId, string parentAttributeValue, string childAttributeValue = null);
        /// <summary>
        /// Both lookups need the id together with its StorageItemType.
        /// </summary>
        OperationResult<NdDocumentInformation> GetItemInfo(string id, StorageItemType storageItemType);
        OperationResult<StorageItemInfo> GetStorageItemInfo(string id, StorageItemType storageItemType);
        /// <summary>
        /// Unlike the log calls above, these two email actions return void, not a Task.
        /// </summary>
        void RegisterDocumentEmailCopyAction(string documentId, int? documentVersion, string historyAction);
        void RegisterDocumentEmailLinkAction(string documentId, string historyAction);
        /// <summary>
        /// Both setters take a new profile list and a name together. The document variant returns
        /// StorageItemInfo and the container variant returns NdDocumentInformation.
        /// </summary>
        OperationResult<StorageItemInfo> SetDocumentInfo(string id, List<ProfileAttribute> profile, string name, bool? allowClosedAttributes = null);
        OperationResult<NdDocumentInformation> SetContainerInfo(StorageItemInfo itemInfo, List<ProfileAttribute> profile, string name);
        /// <summary>
        /// version is a string here, while other calls use an int.
        /// </summary>
        OperationResult<DocumentPreviewResponse> GetDocumentPreviewUrl(string id, string version, ApiVersion apiVersion, string operationId = null);
        OperationResult<List<DefaultCabinetTemplate>> GetDefaultTemplate(string cabinetId, string operationId = null);
        OperationResult<MembershipModel> GetMembership(string operationId = null);
        /// <summary>
        /// Lock requires a comment string; Unlock takes only the id.
        /// </summary>
        OperationResult Lock(string id, string comment);
        OperationResult Unlock(string id);
        OperationResult<LockInfoModel> GetDocumentLockStatus(string documentId);
        /// <summary>
        /// The cabinet id and the repository id each come back as a string wrapped in an
        /// OperationResult.
        /// </summary>
        OperationResult<string> GetDocumentCabinetId(string documentId);
        OperationResult<string> GetDocumentRepositoryId(string documentId);
        OperationResult<SubContainersSearchInfo> GetSubContainersSearchInfo(string containerId, string operationId = null);
        void ClearDocumentInfoCache(string id);
        OperationResult<CabinetInfo> GetStorageItemCabinetInfo(StorageItemInfo storageItem);
        OperationResult<List<DocumentContainer>> GetDocumenContainers(string documentId);
        /// <summary>
        /// These return UserGroup objects, default UserGroupRights and NdUserInfo members, whereas
        /// GetUserGroups at the end returns bare strings.
        /// </summary>
        OperationResult<List<UserGroup>> GetCabinetUserGroups(string cabinetId);
        OperationResult<List<UserGroupRights>> GetCabinetDefaultUserGroups(string cabinetId);
        OperationResult<List<NdUserInfo>> GetUserGroupMembers(string userGroupId);
        /// <summary>
        /// The default ACL depends on the item's type, its CabinetInfo and the supplied profile
        /// values.
        /// </summary>
        OperationResult<ItemPermissionsInfo> GetDefaultACL(string id, StorageItemType itemType, CabinetInfo cabinetInfo, IList<ProfileValue> profileAttributes);
        /// <summary>
        /// count is required, while skipToken, sortingInfo and operationId default to null.
        /// </summary>
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetCollaborationSpaces(string cabinetId, int count, string skipToken = null, SortingInfo sortingInfo = null, string operationId = null);
        /// <summary>
        /// The Tuple order is reversed here, with the list first and the string second, unlike the
        /// other Tuple results.
        /// </summary>
        OperationResult<Tuple<List<DocumentInfo>, string>> GetPredictedLocalCachingDocuments(string operationId = null);
        OperationResult<LocationsTree> GetDocumentLocationsTree(string id);
        OperationResult LinkDocuments(string documentId, IEnumerable<string> documentsForLinking);
        OperationResult<ContainerPermission> GetUserPermission(string userId, string containerId, string operationId = null);
        /// <summary>
        /// Both home page calls take a userId, and clearCache defaults to false.
        /// </summary>
        OperationResult<HomePageLayout> GetHomePageLayout(string userId, string operationId = null, bool clearCache = false);
        OperationResult<HomePageSectionInfo> GetHomePageSectionInfo(string userId, string sectionName, string operationId = null, List<OptionalAttributes> optionalAttributes = null, bool clearCache = false);
        /// <summary>
        /// Position can be given as an insertAfter string or an insertAt int, and both default to
        /// null.
        /// </summary>
        OperationResult AddFavorites(string envelopeId, string userId = null, string category = null, string insertAfter = null, int? insertAt = null, string operationId = null);
        OperationResult RemoveFavorites(string envelopeId, string userId = null, string operationId = null);
        OperationResult<NdDocumentInformation> GetWorkspaceInfo(string cabinetId, string parentAttributeValue, string childAttributeValue = null);
        OperationResult<string> GetDocumentServiceRegion(string documentId);
        OperationResult<List<FlexStoreLocationInfo>> GetFlexStoreLocations(string repositoryId, string operationId = null);
        OperationResult<SecuredLinkModel> GetSecuredLink(string documentId, string password = null, DateTime? expirationDate = null, bool? download = null, int? version = null, bool? @lock = null, bool? notifyMe = null);
        /// <summary>
        /// Takes no arguments and returns group names as strings.
        /// </summary>
        OperationResult<List<string>> GetUserGroups();
    }
}

/*
 * Gives client code one interface onto the document store: browsing repositories, cabinets,
 * folders, workspaces, filters and searches; reading, creating, versioning, profiling, checking in
 * and out and deleting documents; and lookups, permissions, attachments and email duplicate
 * checks. Most members return an OperationResult, plain or typed. Many take an optional
 * operationId defaulting to null, the same kind of string CancelOperation takes. Every member that
 * takes a skip token returns a Tuple pairing a string with the item list.
 */
using ZentaNor.Client.Common.Models;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;
using System;
using System.Collections.Generic;
using System.IO;
using ZentaNor.Rest.Client.Enums;
using NdLookupOrderByType = ZentaNor.Rest.Contracts.Enums.V1.NdLookupOrderByType;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IZentaNorAdapter
    {
        #region Explorer management tools

        /// <summary>
        /// Takes the whole StorageItemInfo rather than an id and returns the path as a list of
        /// NdPathItem entries.
        /// </summary>
        OperationResult<List<NdPathItem>> GetItemPath(StorageItemInfo storageItem);

        /// <summary>
        /// Returns a list of groups, each a string paired with its items, rather than the single
        /// Tuple of the paged calls; it takes no skip token or operationId.
        /// </summary>
        OperationResult<List<Tuple<string, List<StorageItemInfo>>>> GetHomeContent(string documentTypeFilter, List<int> profileAttributeIdsToLoad);

        /// <summary>
        /// The four recent-document calls share one signature: a document type filter, the profile
        /// attribute ids to load, and an optional operationId defaulting to null.
        /// </summary>
        OperationResult<List<StorageItemInfo>> GetRecentlyAccessedDocuments(string documentTypeFilter, List<int> profileAttributeIdsToLoad, string operationId = null);

        OperationResult<List<StorageItemInfo>> GetRecentlyOpenedDocuments(string documentTypeFilter, List<int> profileAttributeIdsToLoad, string operationId = null);

        OperationResult<List<StorageItemInfo>> GetRecentlyAddedDocuments(string documentTypeFilter, List<int> profileAttributeIdsToLoad, string operationId = null);

        OperationResult<List<StorageItemInfo>> GetRecentlyEditedDocuments(string documentTypeFilter, List<int> profileAttributeIdsToLoad, string operationId = null);

        /// <summary>
        /// Hierarchy walk: repositories take no argument, cabinets need a repository id, and
        /// cabinet folders need a cabinet id.
        /// </summary>
        OperationResult<List<StorageItemInfo>> GetRepositories();

        OperationResult<List<StorageItemInfo>> GetCabinets(string parentRepositoryId);

        OperationResult<List<StorageItemInfo>> GetCabinetFolders(string parentCabinetId);

        /// <summary>
        /// skipToken and operationId both default to null, so a first call can omit them.
        /// </summary>
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetFolderContent(string parentFolderId, bool foldersOnly, string documentTypeFilter, List<int> profileAttributeIdsToLoad, string skipToken = null, string operationId = null);

        /// <summary>
        /// Unlike GetWorkspaceDocuments, this returns a plain list with no skip token and takes no
        /// profile attribute ids.
        /// </summary>
        OperationResult<List<StorageItemInfo>> GetWorkspaceContent(string workspaceId, bool foldersOnly, string documentTypeFilter, string operationId = null);

        /// <summary>
        /// Parameter order differs from the other paged calls: skiptoken comes before
        /// profileAttributeIdsToLoad and has no default, so callers must pass it, even as null.
        /// </summary>
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetWorkspaceDocuments(string workspaceId, string documentTypeFilter, string skiptoken, List<int> profileAttributeIdsToLoad, string operationId = null);

        /// <summary>
        /// Same shape as GetFolderContent, keyed by a filter id.
        /// </summary>
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetFilterResult(string filterId, bool foldersOnly, string documentTypeFilter, List<int> profileAttributeIdsToLoad, string skipToken = null, string operationId = null);

        /// <summary>
        /// Same shape again, keyed by a search id.
        /// </summary>
        OperationResult<Tuple<string, List<StorageItemInfo>>> GetSearchResult(string searchId, bool foldersOnly, string documentTypeFilter, List<int> profileAttributeIdsToLoad, string skipToken = null, string operationId = null);

        #endregion Explorer management tools

        #region Document management tools

        /// <summary>
        /// skipToken is third and has no default, while includeContainers defaults to true and the
        /// last parameter, profileAttributeIdsToLoad, defaults to null; named arguments keep the
        /// adjacent bool and string parameters apart.
        /// </summary>
        OperationResult<Tuple<string, List<StorageItemInfo>>> Search(string cabinetId, string searchCriteria, string skipToken, bool foldersOnly, string documentTypeFilter, bool includeContainers = true, string operationId = null, List<int> profileAttributeIdsToLoad = null);

        /// <summary>
        /// version is nullable and defaults to null, and clearCache defaults to false.
        /// </summary>
        OperationResult<DocumentInfo> GetDocumentInfo(string id, int? version = null, bool clearCache = false, string operationId = null);

        OperationResult<NdVersionInformation> GetVersionInfo(string documentId, int versionNumber);

        /// <summary>
        /// The caller passes in the Stream; the second overload adds a plain int version rather
        /// than a nullable one.
        /// </summary>
        OperationResult ReadDocument(string id, Stream documentStream, bool addToRecent);

        OperationResult ReadDocument(string id, int version, Stream documentStream, bool addToRecent);

        /// <summary>
        /// Content is passed as a byte array; addToRecents is a nullable bool defaulting to null,
        /// which is distinct from both true and false.
        /// </summary>
        OperationResult<DocumentInfo> CreateDocument(string fileName, bool isCabinetDestination, string directoryId, ICollection<ProfileAttribute> attributes, ICollection<NdDocumentPermission> permissions, byte[] data, bool? addToRecents = null);

        /// <summary>
        /// Like CreateDocument, but it adds EmailMetadata and a nullable modified time and takes an
        /// optional operationId in place of addToRecents.
        /// </summary>
        OperationResult<DocumentInfo> CreateMessage(string fileName, bool isCabinetDestination, string directoryId, ICollection<ProfileAttribute> attributes, ICollection<NdDocumentPermission> permissions, EmailMetadata messageInfo, DateTime? modified, byte[] data, string operationId = null);

        /// <summary>
        /// Takes a source file name rather than bytes; persistEmail defaults to false and
        /// checkOutRequired to true.
        /// </summary>
        OperationResult<StorageItemInfo> UpdateDocument(string id, int version, string sourceFileName, DateTime? versionModifiedDate, bool addToRecent, bool persistLastModified, bool persistEmail = false, bool checkOutRequired = true);

        /// <summary>
        /// version is nullable but has no default, so callers must pass it; checkOut defaults to
        /// false and addToRecents to null.
        /// </summary>
        OperationResult<StorageItemInfo> CreateDocumentVersion(string id, int? version, string extension, string description, bool isOfficial, bool checkOut = false, bool? addToRecents = null);

        /// <summary>
        /// Returns an NdDocumentStat, while the permission, profile and check-in calls below return
        /// a plain OperationResult.
        /// </summary>
        OperationResult<NdDocumentStat> SetOfficialVersion(string id, int version);
        OperationResult SetDocumentPermissions(string id, ICollection<NdDocumentPermission> permissions);
        OperationResult SetDocumentProfile(string id, ICollection<ProfileAttribute> attributes, string operationId = null);
        OperationResult Checkin(string id);

        /// <summary>
        /// Takes a plain int version, unlike CreateDocumentVersion's nullable one.
        /// </summary>
        OperationResult<StorageItemInfo> Checkout(string id, bool addToRecent, int version);

        /// <summary>
        /// Both workspace lists are scoped to a single cabinet id.
        /// </summary>
        OperationResult<List<StorageItemInfo>> GetRecentWorkspaces(string cabinetId);

        OperationResult<List<StorageItemInfo>> GetFavoriteWorkspaces(string cabinetId);

        OperationResult<NdUserInfo> GetUserInfo(string id);

        OperationResult<NdDirectoryMetadata> GetProfileAttributes(string id, StorageItemType storageItemType);

        OperationResult<NdDirectoryMetadata> GetEmailProfileAttributes(string id, StorageItemType storageItemType);

        /// <summary>
        /// Takes the full StorageItemInfo, like GetItemPath.
        /// </summary>
        OperationResult<List<NdDocumentPermission>> GetItemPermissions(StorageItemInfo itemInfo);

        OperationResult<CabinetInfo> GetCabinetInfo(string id, string operationId = null);

        OperationResult<CabinetMetadata> GetCabinetMetadata(string id, string operationId = null);

        /// <summary>
        /// The two GetLookup overloads differ only by the int page inserted before lookupCount, so
        /// a call passing two ints in those positions binds to the paged overload and a call
        /// passing one int binds to this one.
        /// </summary>
        OperationResult<List<LookupItem>> GetLookup(string repositoryId, int attributeId, string parentAttributeValue, string filter, int lookupCount, NdLookupOrderByType? orderBy = null,
            bool includeClosedItems = false, string operationId = null);

        OperationResult<List<LookupItem>> GetLookup(string repositoryId, int attributeId, string parentAttributeValue, string filter, int page, int lookupCount, NdLookupOrderByType? orderBy = null,
            bool includeClosedItems = false, string operationId = null);

        /// <summary>
        /// Takes a nullable CancellationToken defaulting to null instead of an operationId, as
        /// GetMetadata and GetCabinetSettings also do.
        /// </summary>
        OperationResult<LookupItem> GetLookupItem(string repositoryId, int attributeId, string parentAttributeValue, string value, System.Threading.CancellationToken? token = null);

        /// <summary>
        /// childAttributeValue defaults to null here and in AddWorkspaceToRecentByProfile.
        /// </summary>
        OperationResult<StorageItemInfo> AddWorkspaceToFavorites(string cabinetId, string parentAttributeValue, string childAttributeValue = null);

        /// <summary>
        /// Adding by workspace id returns a plain OperationResult, while the two profile-based
        /// calls return the StorageItemInfo.
        /// </summary>
        OperationResult AddWorkspaceToRecent(string cabinetId, string workspaceId, string operationId = null);

        OperationResult<StorageItemInfo> AddWorkspaceToRecentByProfile(string cabinetId, string parentAttributeValue, string childAttributeValue = null, string operationId = null);

        OperationResult DeleteDocument(string id);

        OperationResult DeleteDocumentVersion(string id, int documentVersion);

        /// <summary>
        /// Takes the attribute list for one cabinet and returns NdDirectoryMetadata; the token is
        /// optional.
        /// </summary>
        OperationResult<NdDirectoryMetadata> GetMetadata(string cabinetId, List<NdDocumentAttribute> attributes, System.Threading.CancellationToken? token = null);

        OperationResult<NdVersionList> GetVersionsList(string documentId, string operationId = null);

        OperationResult<NdDocumentStat> UpdateVersionDescription(string documentId, int versionNumber, string description);

        #endregion Document management tools

        #region SavedSearch/Favorites/Filter management tools

        /// <summary>
        /// The four info calls share one shape: an id, an optional operationId, and an
        /// NdDocumentInformation result.
        /// </summary>
        OperationResult<NdDocumentInformation> GetFolderInfo(string id, string operationId = null);

        OperationResult<NdDocumentInformation> GetSavedSearchInfo(string id, string operationId = null);

        OperationResult<NdDocumentInformation> GetWorkspaceInfo(string id, string operationId = null);

        OperationResult<NdDocumentInformation> GetFilterInfo(string id, string operationId = null);

        #endregion SavedSearch/Favorites/Filter management tools

        #region Document attaching/sharing tools

        /// <summary>
        /// Returns a bare string with no OperationResult, so callers get no status from it.
        /// </summary>
        string GetDocumentUrl(string documentId);

        OperationResult<List<NdAttachment>> GetAttachments(string id, string operationId = null);

        /// <summary>
        /// Takes the caller's Stream, like ReadDocument, addressed by a document id and an
        /// attachment id.
        /// </summary>
        OperationResult ReadAttachment(string documentId, string attachmentId, Stream attachmentStream);

        /// <summary>
        /// Takes both an int version and a source file name; sendProgress has no default.
        /// </summary>
        OperationResult<StorageItemInfo> CreateAndUploadUnofficialDocumentVersion(string id, int version, string extension, string description, string sourceFileName, bool sendProgress);

        #endregion Document attaching/sharing tools

        #region CabinetSettings

        OperationResult<NdCabinetSettings> GetCabinetSettings(string cabinetId, System.Threading.CancellationToken? token = null);

        #endregion CabinetSettings

        /// <summary>
        /// Combines cabinet and directory ids with EmailDuplicateSearchData and returns an
        /// NdEmailDuplicationList.
        /// </summary>
        OperationResult<NdEmailDuplicationList> SearchDuplicatedEmail(string cabinetId, string directoryId, EmailDuplicateSearchData emailDuplicateSearchData, string operationId = null);

        OperationResult FileDocument(StorageItemType containerType, string directoryId, string documentId, string operationId = null);

        /// <summary>
        /// Takes the operationId string that many calls above accept; the void return gives no
        /// confirmation.
        /// </summary>
        void CancelOperation(string operationId);

        OperationResult<StorageItemInfo> CreateFolder(string folderName, StorageItemInfo locationInfo, string cabinetId);
        /// <summary>
        /// Returns a plain string, with no bool or OperationResult to report whether a path was
        /// built.
        /// </summary>
        string TryBuildWorkspaceNavigationPath(NdDirectoryMetadata metaData);

        /// <summary>
        /// filingContainer is a StorageItemInfo rather than an id; documentVersion is nullable and
        /// defaults to null.
        /// </summary>
        OperationResult<StorageItemInfo> CreateDocumentCopy(StorageItemInfo filingContainer,
            List<ProfileAttribute> attributes, string documentId, string documentName, int? documentVersion = null);

        OperationResult<StorageItemInfo> RenameDocument(string id, string newDocumentName);

        /// <summary>
        /// Takes a source file name, like UpdateDocument, and returns an NdAttachment.
        /// </summary>
        OperationResult<NdAttachment> UpdateDocumentAttachment(string documentId, string attachmentName,
            string attachmentExtension, string attachmentDescription, string sourceFileName);

        /// <summary>
        /// Returns a bare bool for a user and document pair, with no status beyond the answer
        /// itself.
        /// </summary>
        bool GetDocumentIsEchoState(string user, string documentId);

        /// <summary>
        /// Returns nothing; takes the history action as a string and the version as an int.
        /// </summary>
        void RegisterDocumentOpenedLogAction(string documentId, string historyAction, int documentVersion);
    }
}

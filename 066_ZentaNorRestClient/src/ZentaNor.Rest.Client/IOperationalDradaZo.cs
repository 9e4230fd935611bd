/*
 * Declares the ZentaNor API calls of OperationalDradaZo, each answering with an OperationResult
 * whose Status reports success, an HTTP failure, cancellation or a connection issue instead of
 * throwing. Initialize must run before any call, since it builds the HTTP client and the base
 * addresses. SetAuthorization swaps the bearer token for later calls, and calls that take a
 * CancellationToken answer Cancelled when it fires.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using ZentaNor.Rest.Client.Common;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.Rest.Client.Enums;

namespace ZentaNor.Rest.Client
{
    /// <summary>
    /// ZentaNor API client whose calls answer with an <see cref="OperationResult"/> instead of throwing.
    /// </summary>
    public interface IOperationalDradaZo
    {
        /// <summary>
        /// Raised with the document id, version number and percentage only while
        /// UpdateDocumentVersion uploads, which includes CreateDocumentVersion with data.
        /// </summary>
        event EventHandler<UploadProgressChangedEventArgs> UploadProgressChanged;

        string Host { get; }

        Uri BaseUri { get; }

        /// <summary>
        /// A null proxy setting or cookie container and a blank user agent fall back to defaults;
        /// useContentServer adds the content server handler to the chain.
        /// </summary>
        void Initialize(string accessToken, string hostName, ProxySettings proxySettings, bool tracingEnabled, CookieContainer cookieContainer, string userAgent, bool useContentServer = false, bool useApiPrefix = true);

        /// <summary>
        /// Takes effect from the next call; a null or empty token sends no Authorization header.
        /// </summary>
        void SetAuthorization(string accessToken);

        void ExpireBaseUriCookies();

        /// <summary>
        /// Authenticates the app by its id and secret over HTTP Basic instead of the bearer token;
        /// ObtainTokensByRefreshToken does the same.
        /// </summary>
        OperationResult<NdRefreshTokenResponse> ObtainTokensByCode(string code, string redirectUrl, string ndAppId, string ndAppSecret);

        /// <summary>
        /// A 400 with invalid_grant, invalid_client or unauthorized_client answers Unauthorized
        /// rather than BadRequest.
        /// </summary>
        OperationResult<NdRefreshTokenResponse> ObtainTokensByRefreshToken(string refreshToken, string ndAppId, string ndAppSecret);

        OperationResult<NdUserInfo> GetUserInfo(string id = null);

        /// <summary>
        /// documentTypeFilter lists extensions separated by commas or semicolons, such as docx;pdf;
        /// null or empty sends no filter.
        /// </summary>
        OperationResult<NdList[]> GetUserHomePage(string documentTypeFilter);

        OperationResult<NdList> GetUserRecentlyOpenedDocuments(string documentTypeFilter);

        OperationResult<NdList> GetUserRecentlyEditedDocuments(string documentTypeFilter);

        OperationResult<NdList> GetUserRecentlyAddedDocuments(string documentTypeFilter);

        OperationResult<NdCabinetInfo[]> GetUserCabinets();

        OperationResult<NdList> GetUserRecentWorkspaces(string cabinetId);

        OperationResult<NdList> GetUserFavoriteWorkspaces(string cabinetId);

        OperationResult AddWorkspaceToFavorites(string id);

        OperationResult AddWorkspaceToRecent(string id);

        OperationResult<NdCabinetInfo> GetCabinetInfo(string id, CancellationToken? token = null);

        OperationResult<NdCabinetSettings> GetCabinetSettings(string id);

        OperationResult<NdCustomAttrInfo[]> GetCabinetAttributes(string parentCabinetId, CancellationToken? token = null);

        OperationResult<NdList> GetCabinetFolders(string parentCabinetId);

        OperationResult<NdDocumentPermission[]> GetCabinetMembership(string id, CancellationToken? token = null);

        OperationResult<NdSecurityTemplate[]> GetCabinetSecurityTemplates(string cabinetId);

        OperationResult<NdProfileTemplate[]> GetCabinetProfileTemplates(string cabinetId);

        OperationResult<NdRepositoryInfo> GetRepositoryInfo(string repositoryId);

        /// <summary>
        /// maxItemCount and urlEncode are sent only when set. Unless errorIfNotFound is true, a
        /// not-found answer comes back as a success with empty Items and Groups.
        /// </summary>
        OperationResult<NdRepositoryGroupList> GetRepositoryGroups(string repositoryId, OptionalNdRequestField<int> maxItemCount = default, OptionalNdRequestField<bool> urlEncode = default, string skipToken = null, bool errorIfNotFound = false, CancellationToken? cancellationToken = null);

        OperationResult<NdUserInfo[]> GetGroupMembers(string groupId, CancellationToken? cancellationToken = null);

        OperationResult<NdLookupList> GetLookup(string repositoryId, int attributeId, string parentAttributeValue, string filter, int skip, int top);

        /// <summary>
        /// Unlike the overload above, this one leaves out orderBy Default and a null or empty
        /// selectColumns, and it has no fixed column selection.
        /// </summary>
        OperationResult<NdLookupList> GetLookup(string repositoryId, int attributeId, string parentValue, string filter, NdLookupOrderByType orderBy, NdLookupColumnName[] selectColumns, int skip, int top, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Pages by skipToken rather than skip; columns are sent as their enum names.
        /// </summary>
        OperationResult<NdParentChildLookupList> GetParentChildLookup(string repositoryId, int childAttributeId, int top, string skipToken, NdParentChildLookupColumnName[] selectColumns, CancellationToken? cancellationToken = null);

        /// <summary>
        /// foldersOnly replaces documentTypeFilter with a fixed filter on four extensions.
        /// </summary>
        OperationResult<NdList> GetFolderContent(string parentFolderId, bool foldersOnly, string documentTypeFilter);

        OperationResult<NdList> GetWorkspaceContent(string workspaceId, bool foldersOnly, string documentTypeFilter);

        OperationResult<NdList> GetWorkspaceDocuments(string workspaceId, string documentTypeFilter, string skipToken);

        OperationResult<NdList> GetFilterContent(string filterId, bool foldersOnly, string documentTypeFilter, string skipToken);

        OperationResult<NdList> GetSavedSearchContent(string searchId, bool foldersOnly, string documentTypeFilter, string skipToken);

        OperationResult<NdDocumentInformation> GetFolderInfo(string id);

        OperationResult<NdDocumentInformation> GetFilterInfo(string id);

        OperationResult<NdDocumentInformation> GetSavedSearchInfo(string id);

        OperationResult<NdDocumentInformation> GetWorkspaceInfo(string id);

        OperationResult<NdDocumentInformation> CreateFolder(string folderName, string directoryId, string cabinetId);

        OperationResult DeleteFolder(string id, bool recursive);

        OperationResult<NdDocumentInformation> GetDocumentInfo(string id);

        OperationResult<NdVersionInformation> GetVersionInfo(string documentId, int versionNumber, CancellationToken? token = null);

        OperationResult<NdVersionList> GetVersionsList(string id);

        OperationResult<string[]> GetLinksList(string id, CancellationToken? token = null);

        OperationResult<NdAttachment[]> GetAttachments(string documentId, CancellationToken? token = null);

        OperationResult SetDocumentInfo(string id, string profile);

        OperationResult SetDocumentAcl(string id, string acl);

        /// <summary>
        /// This form buffers the whole content in memory; the Stream forms copy it into the
        /// caller's stream and leave that stream open.
        /// </summary>
        OperationResult<byte[]> ReadDocument(string id, bool checkout, bool addToRecent);

        OperationResult ReadDocument(string id, Stream documentStream, bool checkout, bool addToRecent);

        OperationResult ReadDocument(string id, int version, Stream documentStream, bool checkout, bool addToRecent);

        OperationResult ReadAttachment(string documentId, string attachmentId, Stream attachmentStream);

        /// <summary>
        /// isCabinetDestination sends directoryId as cabinet instead of destination. Blank profile
        /// or ACL JSON is left out, and null data uploads an empty file.
        /// </summary>
        OperationResult<NdDocumentInformation> CreateDocument(string directoryId, bool isCabinetDestination, string fileName, byte[] data, string profileDataJsonString, string aclDataJsonString, bool addToRecent, bool checkOut);

        OperationResult<NdDocumentStat> UpdateDocumentVersion(string id, int version, byte[] data, bool addToRecent);

        /// <summary>
        /// Makes two requests: an empty version is created, then data, when given, is uploaded into
        /// the version number the answer names.
        /// </summary>
        OperationResult<NdDocumentStat> CreateDocumentVersion(string id, string extension, string description, bool isOfficial, bool addToRecent, bool checkOut, byte[] data);

        /// <summary>
        /// Copies the content of sourceVersion into the new version; the official-version form
        /// copies without naming a source.
        /// </summary>
        OperationResult<NdDocumentStat> CreateDocumentVersionFromVersion(string id, string extension, string description, bool isOfficial, bool addToRecent, int sourceVersion, bool checkOut);

        OperationResult<NdDocumentStat> CreateDocumentVersionFromOfficialVersion(string id, string extension, string description, bool isOfficial, bool addToRecent, bool checkOut);

        OperationResult Checkin(string id);

        /// <summary>
        /// A version of 0 or less and a null or empty comment are left out of the request.
        /// </summary>
        OperationResult<NdDocumentStat> Checkout(string id, bool addToRecent, int version, string comment);

        OperationResult DeleteDocument(string id);

        /// <summary>
        /// serverMod is always sent. The selection is standardAttributes, deleted and
        /// selectAttributes in that order, and it is left out when empty.
        /// </summary>
        OperationResult<NdDocSyncItemsList> SyncSearch(string cabinetId, long serverMod, bool selectStandardAttributes, bool selectDeleted, string[] selectAttributes, CancellationToken? token = null);

        OperationResult<NdDocSyncItemsList> SyncSearchPurged(string cabinetId, long serverMod, CancellationToken? token = null);

        OperationResult<NdDocSyncItemsList> SyncRawSearch(string cabinetId, long serverMod, int top, CancellationToken? token = null);

        /// <summary>
        /// Posted to the v2 API beside BaseUri, with each event sent as a JSON string inside a JSON
        /// array.
        /// </summary>
        OperationResult LogToSplunk(params SplunkEvent[] splunkEvents);
    }
}

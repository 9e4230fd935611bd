using ZentaNor.Rest.Client.DTO;
using ZentaNor.Rest.Client.Enums;
using System;
using System.Collections.Generic;

namespace ZentaNor.Rest.Client
{
    /// <summary>
    /// Simple .NET client to access API by Bearer tokens.
    /// </summary>
public interface IDradaZo
{
    /// <summary>
    /// Checking in the working copy of a document.
    /// </summary>
    /// <param name="id">ID of document to check in.</param>
    void Checkin(string id);
    /// <summary>
    /// Checking out the document.
    /// </summary>
    /// <param name="id">ID of a document to check out.</param>
    /// <param name="addToRecent">Add document to recent list.</param>
    /// <param name="version">Version to check out. 0 - latest</param>
    NdDocumentStat Checkout(string id, bool addToRecent, int version);
    /// <summary>
    /// Read content of specified document.
    /// </summary>
    /// <param name="id">ID of document.</param>
    /// <param name="checkout">Check out document.</param>
    /// <param name="addToRecent">Add document to recent list.</param>
    [Obsolete]
    byte[] ReadDocument(string id, bool checkout, bool addToRecent);
    /// <summary>
    /// Read content of specified document to local file.
    /// </summary>
    /// <remarks>Last write time of the local file is set to <paramref name="lastModifiedDate"/>.</remarks>
    /// <param name="id">ID of document.</param>
    /// <param name="lastModifiedDate">Date to set to last change date.</param>
    /// <param name="localFileName">A local file where content will be written to.</param>
    /// <param name="checkout">Check out document.</param>
    /// <param name="addToRecent">Add document to recent list.</param>
    void ReadDocument(string id, DateTime lastModifiedDate, string localFileName, bool checkout, bool addToRecent);
    /// <summary>
    /// Create new document in specified folder or cabinet with specified data.
    /// </summary>
    /// <param name="directoryId">ID of folder or cabinet.</param>
    /// <param name="isCabinetDestination">True - cabinet, false - folder.</param>
    /// <param name="fileName">Name including extension of a new file.</param>
    /// <param name="data">Content of a new document.</param>
    /// <param name="profileDataJsonString">Profile information in JSON syntax.</param>
    /// <param name="aclDataJsonString">Security template in JSON syntax.</param>
    /// <param name="addToRecent">Add document to recent list.</param>
    /// <param name="checkOut">Check out document.</param>
    NdDocumentInformation CreateDocument(string directoryId, bool isCabinetDestination, string fileName, byte[] data, string profileDataJsonString, string aclDataJsonString, bool addToRecent, bool checkOut);
    /// <summary>
    /// Get information about document or folder.
    /// </summary>
    /// <param name="id">ID of document or folder.</param>
    /// <returns>Document information.</returns>
    NdDocumentInformation GetDocumentInfo(string id);
    /// <summary>
    /// Get information about document version.
    /// </summary>
    /// <param name="documentId">ID of document.</param>
    /// <param name="versionNumber">Version number of document.</param>
    /// <returns>Document version information.</returns>
        NdVersionInformation GetVersionInfo(string documentId, int versionNumber);
    /// <summary>
    /// Update profile of specified document or folder.
    /// </summary>
    /// <param name="id">ID of document or folder.</param>
    /// <param name="profile">New profile JSON string.</param>
    void SetDocumentInfo(string id, string profile);
    /// <summary>
    /// This replaces the ACL of a document or folder with the given JSON string. The implementation
    /// forwards the string unparsed and reports failure through ThrowException.
    /// </summary>
    void SetDocumentAcl(string id, string acl);
    /// <summary>
    /// These four Info lookups return NdDocumentInformation, the same type as GetDocumentInfo, so
    /// saved searches, workspaces, filters and folders are all read through one shape.
    /// </summary>
    NdDocumentInformation GetSavedSearchInfo(string id);
    NdDocumentInformation GetWorkspaceInfo(string id);
    NdDocumentInformation GetFilterInfo(string id);
    NdDocumentInformation GetFolderInfo(string id);
    /// <summary>
    /// This returns repository details for repositoryId, the same kind of ID that GetLookup takes
    /// as its first argument.
    /// </summary>
    NdRepositoryInfo GetRepositoryInfo(string repositoryId);
    /// <summary>
    /// This creates a version and uploads its content in one call. checkOut comes before data in
    /// the argument list.
    /// </summary>
    NdDocumentStat CreateDocumentVersion(string id, string extension, string description, bool isOfficial, bool addToRecent, bool checkOut, byte[] data);
    /// <summary>
    /// The new version is built from the copy named by sourceVersion, and no content is passed.
    /// sourceVersion sits before checkOut, unlike the ordering in the method above.
    /// </summary>
    NdDocumentStat CreateDocumentVersionFromVersion(string id, string extension, string description, bool isOfficial, bool addToRecent, int sourceVersion, bool checkOut);
    /// <summary>
    /// The new version is based on the official version, so neither a source version number nor
    /// content is passed.
    /// </summary>
    NdDocumentStat CreateDocumentVersionFromOfficialVersion(string id, string extension, string description, bool isOfficial, bool addToRecent, bool checkOut);
    /// <summary>
    /// Update existing version of document.
    /// </summary>
    /// <param name="id">ID of document to update version of.</param>
    /// <param name="version">Sub version of document.</param>
    /// <param name="data">Content of a version to update.</param>
    /// <param name="addToRecent">Add document to recent list.</param>
    [Obsolete]
    NdDocumentStat UpdateDocumentVersion(string id, int version, byte[] data, bool addToRecent);
    /// <summary>
    /// Get content of specified cabinet in terms of folders.
    /// </summary>
    /// <param name="parentCabinetId">Parent cabinet ID.</param>
    /// <returns>List of objects including folders and content type objects.</returns>
    NdList GetCabinetFolders(string parentCabinetId);
    /// <summary>
    /// Get security templates applicable for a cabinet.
    /// </summary>
    /// <param name="cabinetId">Cabinet ID.</param>
    /// <returns>Array of available templates.</returns>
    NdSecurityTemplate[] GetCabinetSecurityTemplates(string cabinetId);
    /// <summary>
    /// Get profile templates applicable for a cabinet.
    /// </summary>
    /// <param name="cabinetId">Cabinet ID.</param>
    /// <returns>Array of available templates.</returns>
    NdProfileTemplate[] GetCabinetProfileTemplates(string cabinetId);
    /// <summary>
    /// Get documents that match Filter content.
    /// </summary>
    /// <param name="filterId">ID of Filter.</param>
    /// <param name="foldersOnly">Return only folder objects.</param>
    /// <param name="documentTypeFilter">Document type filter.</param>
    /// <param name="skipToken">Token.</param>
    /// <returns>List of objects.</returns>
    NdList GetFilterContent(string filterId, bool foldersOnly, string documentTypeFilter, string skipToken);
    /// <summary>
    /// Get content of specified folder.
    /// </summary>
    /// <param name="parentFolderId">Parent folder ID.</param>
    /// <param name="foldersOnly">True - get only items with type "Folder", false - gell all items.</param>
    /// <returns>List of items.</returns>
    NdList GetFolderContent(string parentFolderId, bool foldersOnly, string documentTypeFilter);
    /// <summary>
    /// Get documents that match Saved search.
    /// </summary>
    /// <param name="searchId">ID of Saved search.</param>
    /// <param name="foldersOnly">Return only folder objects.</param>
    /// <param name="documentTypeFilter">Document type filter.</param>
    /// <param name="skipToken">Token.</param>
    /// <returns>List of objects.</returns>
    NdList GetSavedSearchContent(string searchId, bool foldersOnly, string documentTypeFilter, string skipToken);
    /// <summary>
    /// Get list of user favorite workspaces.
    /// </summary>
    /// <param name="cabinetId">ID of cabinet.</param>
    /// <returns>List of workspaces.</returns>
    NdList GetUserFavoriteWorkspaces(string cabinetId);
    /// <summary>
    /// Get list of user recent documents opened.
    /// </summary>
    /// <returns>List of documents.</returns>
    NdList GetUserRecentlyOpenedDocuments(string documentTypeFilter);
    /// <summary>
    /// Get list of user recent documents added.
    /// </summary>
    /// <returns>List of documents.</returns>
    NdList GetUserRecentlyAddedDocuments(string documentTypeFilter);
    /// <summary>
    /// Get list of user recent documents edited.
    /// </summary>
    /// <returns>List of documents.</returns>
    NdList GetUserRecentlyEditedDocuments(string documentTypeFilter);
    /// <summary>
    /// Get list of user recent workspaces.
    /// </summary>
    /// <param name="cabinetId">ID of cabinet.</param>
    /// <returns>List of workspaces.</returns>
    NdList GetUserRecentWorkspaces(string cabinetId);
    /// <summary>
    /// Get contects of specified workspace.
    /// </summary>
    /// <param name="workspaceId">ID of workspace.</param>
    /// <param name="foldersOnly">True - get only folder objects, false - get all objects.</param>
    /// <returns>List of objects.</returns>
    NdList GetWorkspaceContent(string workspaceId, bool foldersOnly, string documentTypeFilter);
    /// <summary>
    /// Get documents of specified workspace.
    /// </summary>
    /// <param name="workspaceId">ID of workspace.</param>
    /// <param name="documentTypeFilter">Document type filter.</param>
    /// <param name="skipToken">Token.</param>
    /// <returns>List of objects.</returns>
    NdList GetWorkspaceDocuments(string workspaceId, string documentTypeFilter, string skipToken);
    /// <summary>
    /// Get lists shown on user home page.
    /// </summary>
    /// <returns>Home page lists.</returns>
    NdList[] GetUserHomePage(string documentTypeFilter);
    /// <summary>
    /// Get information about user.
    /// </summary>
    /// <param name="id">User ID.</param>
    /// <returns>User information.</returns>
    NdUserInfo GetUserInfo(string id);
    /// <summary>
    /// Get attributes of cabinet.
    /// </summary>
    /// <param name="parentCabinetId">ID of parent cabinet.</param>
    /// <returns>List of attributes.</returns>
    NdCustomAttrInfo[] GetCabinetAttributes(string parentCabinetId);
    /// <summary>
    /// Get information about cabinet.
    /// </summary>
    /// <param name="id">Cabinet ID.</param>
    /// <returns>Cabinet information.</returns>
    NdCabinetInfo GetCabinetInfo(string id);
    /// <summary>
    /// Get listings options (display / edit settings) for a cabinet.
    /// </summary>
    /// <param name="id">ID of cabinet.</param>
    /// <returns>NdCabinetSettings object.</returns>
    NdCabinetSettings GetCabinetSettings(string id);
    /// <summary>
    /// Get list of user cabinets.
    /// </summary>
    /// <returns>List of cabinets.</returns>
    NdCabinetInfo[] GetUserCabinets();
    /// <summary>
    /// This reads lookup values for one attribute, narrowed by parentAttributeValue and filter.
    /// skip and top choose the page, and the implementation passes them on without any range check.
    /// </summary>
    NdLookupList GetLookup(string repositoryId, int attributeId, string parentAttributeValue, string filter, int skip, int top);
    /// <summary>
    /// Create new folder with specified name in specified parent directory inside specified cabinet.
    /// </summary>
    /// <param name="folderName">Name of a folder to create.</param>
    NdDocumentInformation CreateFolder(string folderName, string directoryId, string cabinetId);
    /// <summary>
    /// An authorization code, together with the redirect URL and the app credentials, is exchanged
    /// for tokens. The implementation calls ObtainTokensByCode for this.
    /// </summary>
    NdRefreshTokenResponse ObtainRefreshToken(string code, string redirectUrl, string ndAppId, string ndAppSecret);
    /// <summary>
    /// A refresh token is exchanged for tokens of the same response type. The instance keeps using
    /// the access token it was constructed with.
    /// </summary>
    NdRefreshTokenResponse ObtainAccessToken(String refreshToken, String ndAppId, String ndAppSecret);
    /// <summary>
    /// Move workspace to the top of the favorite list.
    /// </summary>
    /// <param name="id">ID of workspace.</param>
    void AddWorkspaceToFavorites(string id);
    /// <summary>
    /// Move workspace to the top of the recent list.
    /// </summary>
    /// <param name="id">ID of workspace.</param>
    void AddWorkspaceToRecent(string id);
    /// <summary>
    /// Delete the specified document or folder.
    /// </summary>
    /// <param name="id">ID of the document to be deleted.</param>
    void DeleteDocument(string id);
    /// <summary>
    /// Delete the specified folder.
    /// </summary>
    /// <param name="id">ID of the folder to be deleted.</param>
    /// <param name="recursive">If true, folder contents will be deleted, too.</param>
    void DeleteFolder(string id, bool recursive);
    /// <summary>
    /// Get information about document versions
    /// </summary>
    /// <param name="id">Document's ID.</param>
    /// <returns>Versions list.</returns>
    NdVersionList GetVersionsList(string id);
}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.Rest.Client.Enums;

namespace ZentaNor.Rest.Client
{
    /// <summary>
    /// ZentaNor API client.
    /// </summary>
    public class DradaZo : IDradaZo
    {
        /// <summary>
        /// Every public member forwards to this operational client and unwraps its result with
        /// ToResultOrException or ThrowException, so this class adds no request logic of its own.
        /// The field is set once in the constructor and never replaced.
        /// </summary>
        private readonly OperationalDradaZo client;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="accessToken">Bearer token used for autorization in API calls.</param>
        public DradaZo(string accessToken) : this(accessToken, "preview.zentanor.example")
        { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="accessToken">Bearer token used for autorization in API calls.</param>
        /// <param name="hostName">ZentaNor host.</param>
        public DradaZo(string accessToken, string hostName)
        {
            // Only null and empty tokens are rejected here. A whitespace-only token passes
            // unchanged, and the host name gets no check at all.
            if (String.IsNullOrEmpty(accessToken))
            {
                // Throwing AuthenticationException means a missing token is reported as an
                // authentication failure, and no client object is ever built without a token.
                throw new AuthenticationException("No access token");
            }
            // The one-argument constructor routes here with a fixed preview host, so both
            // constructors share the token check above.
            this.client = new OperationalDradaZo(accessToken, hostName);
        }
        /// <summary>
        /// Get lists shown on user home page.
        /// </summary>
        /// <returns>Home page lists.</returns>
        public NdList[] GetUserHomePage(string documentTypeFilter)
        {
            return this.client.GetUserHomePage(documentTypeFilter).ToResultOrException();
        }
        /// <summary>
        /// Get list of user recent documents opened.
        /// </summary>
        /// <returns>List of documents.</returns>
        public NdList GetUserRecentlyOpenedDocuments(string documentTypeFilter)
        {
            return this.client.GetUserRecentlyOpenedDocuments(documentTypeFilter).ToResultOrException();
        }
        /// <summary>
        /// Get list of user recent documents edited.
        /// </summary>
        /// <returns>List of documents.</returns>
        public NdList GetUserRecentlyEditedDocuments(string documentTypeFilter)
        {
            return this.client.GetUserRecentlyEditedDocuments(documentTypeFilter).ToResultOrException();
        }
        /// <summary>
        /// Get list of user recent documents added.
        /// </summary>
        /// <returns>List of documents.</returns>
        public NdList GetUserRecentlyAddedDocuments(string documentTypeFilter)
        {
            return this.client.GetUserRecentlyAddedDocuments(documentTypeFilter).ToResultOrException();
        }
        /// <summary>
        /// Get list of user cabinets.
        /// </summary>
        /// <returns>List of cabinets.</returns>
        public NdCabinetInfo[] GetUserCabinets()
        {
            return this.client.GetUserCabinets().ToResultOrException();
        }
        /// <summary>
        /// Get attributes of cabinet.
        /// </summary>
        /// <param name="parentCabinetId">ID of parent cabinet.</param>
        /// <returns>List of attributes.</returns>
        public NdCustomAttrInfo[] GetCabinetAttributes(string parentCabinetId)
        {
            return this.client.GetCabinetAttributes(parentCabinetId).ToResultOrException();
        }
        /// <summary>
        /// Get content of specified cabinet in terms of folders.
        /// </summary>
        /// <param name="parentCabinetId">Parent cabinet ID.</param>
        /// <returns>List of objects including folders and content type objects.</returns>
        public NdList GetCabinetFolders(string parentCabinetId)
        {
            return client.GetCabinetFolders(parentCabinetId).ToResultOrException();
        }
        /// <summary>
        /// Get content of specified folder.
        /// </summary>
        /// <param name="parentFolderId">Parent folder ID.</param>
        /// <param name="foldersOnly">True - get only items with type "Folder", false - gell all items.</param>
        /// <returns>List of items.</returns>
        public NdList GetFolderContent(string parentFolderId, bool foldersOnly, string documentTypeFilter)
        {
            return this.client.GetFolderContent(parentFolderId, foldersOnly, documentTypeFilter).ToResultOrException();
        }
        /// <summary>
        /// Get list of user recent workspaces.
        /// </summary>
        /// <param name="cabinetId">ID of cabinet.</param>
        /// <returns>List of workspaces.</returns>
        public NdList GetUserRecentWorkspaces(string cabinetId)
        {
            return this.client.GetUserRecentWorkspaces(cabinetId).ToResultOrException();
        }
        /// <summary>
        /// Get list of user favorite workspaces.
        /// </summary>
        /// <param name="cabinetId">ID of cabinet.</param>
        /// <returns>List of workspaces.</returns>
        public NdList GetUserFavoriteWorkspaces(string cabinetId)
        {
            return this.client.GetUserFavoriteWorkspaces(cabinetId).ToResultOrException();
        }
        /// <summary>
        /// Get contects of specified workspace.
        /// </summary>
        /// <param name="workspaceId">ID of workspace.</param>
        /// <param name="foldersOnly">True - get only folder objects, false - get all objects.</param>
        /// <returns>List of objects.</returns>
        public NdList GetWorkspaceContent(string workspaceId, bool foldersOnly, string documentTypeFilter)
        {
            return this.client.GetWorkspaceContent(workspaceId, foldersOnly, documentTypeFilter).ToResultOrException();
        }

        /// <summary>
        /// Get documents of specified workspace.
        /// </summary>
        /// <param name="workspaceId">ID of workspace.</param>
        /// <param name="documentTypeFilter">Document type filter.</param>
        /// <param name="skipToken">Token.</param>       
        /// <returns>List of objects.</returns>
        public NdList GetWorkspaceDocuments(string workspaceId, string documentTypeFilter, string skipToken)
        {
            return this.client.GetWorkspaceDocuments(workspaceId, documentTypeFilter, skipToken).ToResultOrException();
        }

        /// <summary>
        /// Get documents that match Filter content.
        /// </summary>
        /// <param name="filterId">ID of Filter.</param>
        /// <param name="foldersOnly">Return only folder objects.</param>
        /// <param name="documentTypeFilter">Document type filter.</param>
        /// <param name="skipToken">Token.</param>
        /// <returns>List of objects.</returns>
        public NdList GetFilterContent(string filterId, bool foldersOnly, string documentTypeFilter, string skipToken)
        {
            return this.client.GetFilterContent(filterId, foldersOnly, documentTypeFilter, skipToken).ToResultOrException();
        }

        /// <summary>
        /// Get documents that match Saved search.
        /// </summary>
        /// <param name="searchId">ID of Saved search.</param>
        /// <param name="foldersOnly">Return only folder objects.</param>
        /// <param name="documentTypeFilter">Document type filter.</param>
        /// <param name="skipToken">Token.</param>
        /// <returns>List of objects.</returns>
        public NdList GetSavedSearchContent(string searchId, bool foldersOnly, string documentTypeFilter, string skipToken)
        {
            return this.client.GetSavedSearchContent(searchId, foldersOnly, documentTypeFilter, skipToken).ToResultOrException();
        }

        /// <summary>
        /// Get information about document or folder.
        /// </summary>
        /// <param name="id">ID of document or folder.</param>
        /// <returns>Document information.</returns>
        public NdDocumentInformation GetDocumentInfo(string id)
        {
            return this.client.GetDocumentInfo(id).ToResultOrException();
        }

        /// <summary>
        /// Get information about document version.
        /// </summary>
        /// <param name="documentId">ID of document.</param>
        /// <param name="versionNumber">Version number of document.</param>
        /// <returns>Document version information.</returns>
        public NdVersionInformation GetVersionInfo(string documentId, int versionNumber)
        {
            return this.client.GetVersionInfo(documentId, versionNumber).ToResultOrException();
        }

        /// <summary>
        /// Update profile of specified document or folder.
        /// </summary>
        /// <param name="id">ID of document or folder.</param>
        /// <param name="profile">New profile JSON string.</param>
        public void SetDocumentInfo(string id, string profile)
        {
            // The profile JSON is forwarded as a string and is neither parsed nor validated here.
            this.client.SetDocumentInfo(id, profile).ThrowException();
        }
        /// <summary>
        /// Update ACL of specified document or folder.
        /// </summary>
        /// <param name="id">ID of document or folder.</param>
        /// <param name="acl">JSON string with ACL data.</param>
        public void SetDocumentAcl(string id, string acl)
        {
            // As with the profile, the ACL JSON is forwarded unparsed.
            this.client.SetDocumentAcl(id, acl).ThrowException();
        }
        /// <summary>
        /// Read content of specified document.
        /// </summary>
        /// <param name="id">ID of document.</param>
        /// <param name="checkout">Check out document.</param>
        /// <param name="addToRecent">Add document to recent list.</param>
        /// <returns>Document content.</returns>
        public byte[] ReadDocument(string id, bool checkout, bool addToRecent)
        {
            // The whole document is held in one byte array, while the file-writing overload below
            // streams instead. The interface marks this overload Obsolete.
            return this.client.ReadDocument(id, checkout, addToRecent).ToResultOrException();
        }
        /// <summary>
        /// Read content of specified document to local file.
        /// </summary>
        /// <remarks>Last write time of the local file is set to <paramref name="lastModifiedDate"/>.</remarks>
        /// <param name="id">ID of document.</param>
        /// <param name="lastModifiedDate">Date to set to last change date.</param>
        /// <param name="localFileName">A local file where content will be written to.</param>
        /// <param name="checkout">Check out document.</param>
        /// <param name="addToRecent">Add document to recent list.</param>
        public void ReadDocument(string id, DateTime lastModifiedDate, string localFileName, bool checkout, bool addToRecent)
        {
            // The result is declared outside the using block so it can still be used after the
            // file stream has been closed.
            OperationResult result;
            // File.Create creates the file, or truncates an existing one, before any request is
            // made. An earlier copy is lost even if the read then fails, and a failed read leaves
            // the created file in place, empty or partial.
            using (FileStream stream = File.Create(localFileName))
            {
                // The content is streamed straight into the file instead of being held in memory
                // as in the byte-array overload.
                result = this.client.ReadDocument(id, stream, checkout, addToRecent);
            }

            // The timestamp is set only after the using block has disposed the stream. Disposing
            // flushes buffered writes, and that flush would overwrite a last write time set any
            // earlier.
            result.ContinueWith(() =>
                {
                    // When lastModifiedDate has an Unspecified Kind, SetLastWriteTime reads it as
                    // local time. A Utc value is converted.
                    File.SetLastWriteTime(localFileName, lastModifiedDate);
                    return OperationResult.Successful();
                })
                .ThrowException();
        }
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
        public NdDocumentInformation CreateDocument(string directoryId, bool isCabinetDestination, string fileName, byte[] data, string profileDataJsonString, string aclDataJsonString, bool addToRecent, bool checkOut)
        {
            // isCabinetDestination decides whether directoryId is read as a cabinet ID or a folder
            // ID. Both JSON arguments go through unparsed.
            return this.client.CreateDocument(directoryId, isCabinetDestination, fileName, data, profileDataJsonString, aclDataJsonString, addToRecent, checkOut).ToResultOrException();
        }
        /// <summary>
        /// Update existing version of document.
        /// </summary>
        /// <param name="id">ID of document to update version of.</param>
        /// <param name="version">Sub version of document.</param>
        /// <param name="data">Content of a version to update.</param>
        /// <param name="addToRecent">Add document to recent list.</param>
        public NdDocumentStat UpdateDocumentVersion(string id, int version, byte[] data, bool addToRecent)
        {
            return this.client.UpdateDocumentVersion(id, version, data, addToRecent).ToResultOrException();
        }

        /// <summary>
        /// Create a new version of document. This method should be always followed by method UpdateDocumentVersion.
        /// </summary>
        /// <param name="id">ID of document to create a new version of.</param>
        /// <param name="extension">Extension of new version.</param>
        /// <param name="description">Description of new version.</param>
        /// <param name="isOfficial">True — official, false — draft.</param>
        /// <param name="addToRecent">Add document to recent list.</param>
        /// <param name="checkOut">Check out new version.</param>
        /// <param name="data">File content</param>
        public NdDocumentStat CreateDocumentVersion(string id, string extension, string description, bool isOfficial, bool addToRecent, bool checkOut, byte[] data)
        {
            // Unlike the two sibling methods below, this one sends the new version's content in
            // the same call.
            return this.client.CreateDocumentVersion(id, extension, description, isOfficial, addToRecent, checkOut, data).ToResultOrException();
        }

        /// <summary>
        /// Create a new version of document. This method should be always followed by method UpdateDocumentVersion.
        /// </summary>
        /// <param name="id">ID of document to create a new version of.</param>
        /// <param name="extension">Extension of new version.</param>
        /// <param name="description">Description of new version.</param>
        /// <param name="isOfficial">True — official, false — draft.</param>
        /// <param name="addToRecent">Add document to recent list.</param>
        /// <param name="sourceVersion">Version copy to create new version from.</param>
        public NdDocumentStat CreateDocumentVersionFromVersion(string id, string extension, string description, bool isOfficial, bool addToRecent, int sourceVersion, bool checkOut)
        {
            // sourceVersion comes before checkOut here, while CreateDocumentVersion ends with
            // checkOut and then data, so positional calls must follow each signature exactly.
            return this.client.CreateDocumentVersionFromVersion(id, extension, description, isOfficial, addToRecent, sourceVersion, checkOut).ToResultOrException();
        }

        /// <summary>
        ///  Create a new version of document from an official copy of document version. This method should be always followed by method UpdateDocumentVersion.
        /// </summary>
        /// <param name="id">ID of document to create a new version of.</param>
        /// <param name="extension">Extension of new version.</param>
        /// <param name="description">Description of new version.</param>
        /// <param name="isOfficial">True — official, false — draft.</param>
        /// <param name="addToRecent">Add document to recent list.</param>
        public NdDocumentStat CreateDocumentVersionFromOfficialVersion(string id, string extension, string description, bool isOfficial, bool addToRecent, bool checkOut)
        {
            return this.client.CreateDocumentVersionFromOfficialVersion(id, extension, description, isOfficial, addToRecent, checkOut).ToResultOrException();
        }

        /// <summary>
        /// Checking in the working copy of a document.
        /// </summary>
        /// <param name="id">ID of document to check in.</param>
        public void Checkin(string id)
        {
            this.client.Checkin(id).ThrowException();
        }
        /// <summary>
        /// Checking out the document.
        /// </summary>
        /// <param name="id">ID of a document to check out.</param>
        /// <param name="addToRecent">Add document to recent list.</param>
        /// <param name="version">Version to check out. 0 - latest</param>
        public NdDocumentStat Checkout(string id, bool addToRecent, int version)
        {
            // The operational client takes a fourth argument that this wrapper always passes as
            // null, so callers of this class cannot set it. A version of 0 checks out the latest
            // version.
            return this.client.Checkout(id, addToRecent, version, null).ToResultOrException();
        }
        /// <summary>
        /// Get information about user.
        /// </summary>
        /// <param name="id">User ID.</param>
        /// <returns>User information.</returns>
        public NdUserInfo GetUserInfo(string id)
        {
            return this.client.GetUserInfo(id).ToResultOrException();
        }
        /// <summary>
        /// Get information about folder.
        /// </summary>
        /// <param name="id">Folder ID.</param>
        /// <returns>Folder information.</returns>
        public NdDocumentInformation GetFolderInfo(string id)
        {
            return this.client.GetFolderInfo(id).ToResultOrException();
        }
        /// <summary>
        /// Get information about Filter.
        /// </summary>
        /// <param name="id">Filter ID.</param>
        /// <returns>Filter information.</returns>
        public NdDocumentInformation GetFilterInfo(string id)
        { 
            return this.client.GetFilterInfo(id).ToResultOrException();
        }
        /// <summary>
        /// Get information about Saved search.
        /// </summary>
        /// <param name="id">Saved search ID.</param>
        /// <returns>Saved search information.</returns>
        public NdDocumentInformation GetSavedSearchInfo(string id)
        { 
            return this.client.GetSavedSearchInfo(id).ToResultOrException();
        }
        /// <summary>
        /// Get information about workspace.
        /// </summary>
        /// <param name="id">Workspace ID.</param>
        /// <returns>Workspace information.</returns>
        public NdDocumentInformation GetWorkspaceInfo(string id)
        { 
            return this.client.GetWorkspaceInfo(id).ToResultOrException();
        }
        /// <summary>
        /// Get information about cabinet.
        /// </summary>
        /// <param name="id">Cabinet ID.</param>
        /// <returns>Cabinet information.</returns>
        public NdCabinetInfo GetCabinetInfo(string id)
        {
            return this.client.GetCabinetInfo(id).ToResultOrException();
        }
        /// <summary>
        /// Get listings options (display / edit settings) for a cabinet.
        /// </summary>
        /// <param name="id">ID of cabinet.</param>
        /// <returns>NdCabinetSettings object.</returns>
        public NdCabinetSettings GetCabinetSettings(string id)
        {
            return this.client.GetCabinetSettings(id).ToResultOrException();
        }
        /// <summary>
        /// skip and top are passed through with no range check, so zero or negative values reach
        /// the operational client as given.
        /// </summary>
        public NdLookupList GetLookup(string repositoryId, int attributeId,
            string parentAttributeValue, string filter, int skip, int top)
        {
            return client.GetLookup(repositoryId, attributeId, parentAttributeValue, filter, skip, top).ToResultOrException();
        }
        /// <summary>
        /// Create new folder with specified name in specified parent directory inside specified cabinet.
        /// </summary>
        /// <param name="folderName">Name of a folder to create.</param>
        public NdDocumentInformation CreateFolder(string folderName, string directoryId, string cabinetId)
        {
            return this.client.CreateFolder(folderName, directoryId, cabinetId).ToResultOrException();
        }
        /// <summary>
        /// Despite this method's name, it exchanges an authorization code through
        /// ObtainTokensByCode and returns the same response type as ObtainAccessToken. The
        /// constructor demands a non-empty access token, so an instance must already exist with
        /// some token before this can be called.
        /// </summary>
        public NdRefreshTokenResponse ObtainRefreshToken(string code, string redirectUrl, string ndAppId, string ndAppSecret)
        {
            return this.client.ObtainTokensByCode(code, redirectUrl, ndAppId, ndAppSecret).ToResultOrException();
        }
        public NdRefreshTokenResponse ObtainAccessToken(String refreshToken, String ndAppId, String ndAppSecret)
        {
            // A refresh token is traded for new tokens, but this instance keeps the token it was
            // built with. Nothing here hands the returned token to the client, so using it needs a
            // new DradaZo.
            return this.client.ObtainTokensByRefreshToken(refreshToken, ndAppId, ndAppSecret).ToResultOrException();
        }
        /// <summary>
        /// Move workspace to the top of the favorite list.
        /// </summary>
        /// <param name="id">ID of workspace.</param>
        public void AddWorkspaceToFavorites(string id)
        {
            this.client.AddWorkspaceToFavorites(id).ThrowException();
        }
        /// <summary>
        /// Move workspace to the top of the recent list.
        /// </summary>
        /// <param name="id">ID of workspace.</param>
        public void AddWorkspaceToRecent(string id)
        {
            this.client.AddWorkspaceToRecent(id).ThrowException();
        }
        /// <summary>
        /// Delete the specified document or folder.
        /// </summary>
        /// <param name="id">ID of the document to be deleted.</param>
        public void DeleteDocument(string id)
        {
            this.client.DeleteDocument(id).ThrowException();
        }

        /// <summary>
        /// Delete the specified folder.
        /// </summary>
        /// <param name="id">ID of the folder to be deleted.</param>
        /// <param name="recursive">If true, folder contents will be deleted, too.</param>
        public void DeleteFolder(string id, bool recursive)
        {
            this.client.DeleteFolder(id, recursive).ThrowException();
        }

        /// <summary>
        /// Get information about document versions
        /// </summary>
        /// <param name="id">Document's ID.</param>
        /// <returns>Versions list.</returns>
        public NdVersionList GetVersionsList(string id)
        {
            return this.client.GetVersionsList(id).ToResultOrException();
        }
        /// <summary>
        /// Get security templates applicable for a cabinet.
        /// </summary>
        /// <param name="cabinetId">Cabinet ID.</param>
        /// <returns>Array of available templates.</returns>
        public NdSecurityTemplate[] GetCabinetSecurityTemplates(string cabinetId)
        {
            return client.GetCabinetSecurityTemplates(cabinetId).ToResultOrException();
        }
        /// <summary>
        /// Get profile templates applicable for a cabinet.
        /// </summary>
        /// <param name="cabinetId">Cabinet ID.</param>
        /// <returns>Array of available templates.</returns>
        public NdProfileTemplate[] GetCabinetProfileTemplates(string cabinetId)
        {
            return client.GetCabinetProfileTemplates(cabinetId).ToResultOrException();
        }
        /// <summary>
        /// Get repository info
        /// </summary>
        /// <param name="repositoryId">Repository ID.</param>
        public NdRepositoryInfo GetRepositoryInfo(string repositoryId)
        {
            return this.client.GetRepositoryInfo(repositoryId).ToResultOrException();
        }
    }
}

using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using System.Collections.Generic;
using System.ComponentModel;

namespace ZentaNor.Rest.Contracts.Controllers.V1
{
    /// <summary>
    /// V1 search operations. This interface shares its name with the V2 ISearch, so a file
    /// importing both namespaces has to qualify it. SearchDocuments takes the sort as two separate
    /// nullable values, orderBy and orderByDirection, which are meant to be set together. The
    /// document type filter only applies when foldersOnly is true. Several extensions go in one
    /// comma list such as rb,txt,xls, without wildcards. SearchDuplicatedEmail expects emailId even
    /// when the other email fields are empty, and it uses only the email text from profileData.
    /// SyncSearch and SyncSearchPurged both take serverMod as a long value. SyncSearch adds
    /// optional switches for standard attributes, deleted items and a named attribute list, all
    /// false or null by default. SearchCabinetCollaborationSpaces takes no cancellation token.
    /// </summary>
    public interface ISearch
    {
        /// <summary>
        /// Searches documents in cabinet.
        /// </summary>
        /// <param name="cabinetId">cabinet to search documents</param>
        /// <param name="searchCriteria">keyword to search request</param>
        /// <param name="skipToken">skipToken for paging</param>
        /// <param name="foldersOnly">search only folders or folders and documents.
        /// If set to false, documentTypeFilter is ignored and there will be all extensions</param>
        /// <param name="documentTypeFilter">string representation of extensions
        /// In current implementation, this method does not support any wildcard statements.
        /// If you send "rb,txt,xls" then the ZentaNor.Client will return rb files, txt and xls files.
        /// If Param is empty or null, then no extension will be in query.</param>
        /// <param name="orderBy">to sort by document attribute listed in this enum. HAS to be used with <paramref name="orderByDirection"/></param>
        /// <param name="orderByDirection">favorite order of soprting</param>
        /// <param name="profileAttributeIdsToLoad">list of attribute ids that should be included in response</param>
        /// <param name="includeContainers">determines whether to include containers in response or not</param>
        /// <returns>OperationResult with array of NDDocuments or OperationResult with null array</returns>
        OperationResult<NdContentItemsListWithAttributes> SearchDocuments(
            string cabinetId,
            string searchCriteria,
            string skipToken,
            bool foldersOnly,
            string documentTypeFilter,
            NdSearchOrderBy? orderBy,
            ListSortDirection? orderByDirection,
            List<int> profileAttributeIdsToLoad,
            bool includeContainers = true,
            System.Threading.CancellationToken token = default);

        /// <summary>
        /// searches collaboration spaces in cabinet
        /// </summary>
        /// <param name="cabinetId">cabinet to search in</param>
        /// <returns>operation result with NdDocumentContainerList</returns>
        OperationResult<NdContentItemsListWithAttributes> SearchCabinetCollaborationSpaces(string cabinetId);
        /// <summary>
        /// Performs search of emails. Fake email is the email(s) UI can insert to desktop client. 
        /// Those emails are not downloadable for some reason, but it can list up to 500 records
        /// </summary>
        /// <param name="cabinetId">cabinet id to search in</param>
        /// <param name="directoryId">directory id</param>
        /// <param name="emailDate">date when email is sent or received</param>
        /// <param name="emailTo">recepients of the email</param>
        /// <param name="emailFrom">from whom email was sent</param>
        /// <param name="emailSubject">email subject</param>
        /// <param name="emailId">email id (should be present  even if other parameters are missing)</param>
        /// <param name="profileData">email text only can be set, other properties are ignored </param>
        /// <returns>OperationResult with NdEmailDuplicationList</returns>
        OperationResult<NdEmailDuplicationList> SearchDuplicatedEmail(string cabinetId,
            string directoryId,
            string emailDate,
            string emailTo,
            string emailFrom,
            string emailSubject,
            string emailId,
            IEnumerable<DuplicateSearchAttribute> profileData, 
            System.Threading.CancellationToken token = default);
        /// <summary>
        /// this method used for synchronizing problems. it will only return standard documents attributes.
        /// </summary>
        /// <param name="cabinetId">id of the cabinet to search in</param>
        /// <param name="serverMod">change in document or profile</param>
        /// <returns>NdDocSyncItemsList</returns>
        OperationResult<NdDocSyncItemsList> SyncSearch(string cabinetId, long serverMod, bool selectStandardAttributes = false, bool selectDeleted = false, string[] selectAttributes = null, System.Threading.CancellationToken token = default);
        /// <summary>
        /// this method used for synchronizing problem. it will only return standard documents attributes.
        /// </summary>
        /// <param name="cabinetId">id of the cabinet to search in</param>
        /// <param name="serverMod">change in document or profile</param>
        /// <returns>NdDocSyncItemsList</returns>
        OperationResult<NdDocSyncItemsList> SyncSearchPurged(string cabinetId, long serverMod, System.Threading.CancellationToken token = default);
    }
    
}

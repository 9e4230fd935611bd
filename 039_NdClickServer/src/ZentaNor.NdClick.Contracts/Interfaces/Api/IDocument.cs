/*
 * Declares the asynchronous document operations of an API client. Each member returns a Task for
 * the caller to await, and most optional parameters default to null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.NdClick.Contracts.Interfaces.Api
{
    public interface IDocument
    {
        /// <summary>
        /// Here version is a required int. In DownloadAttachment it is an optional int?, and
        /// attachmentId comes before docNum, so positional callers must follow each method's own
        /// order.
        /// </summary>
        Task Download(string file, string envId, int version, int? docNum = null, string attachmentId = null, bool? addToRecent = null, bool? chunkedTransfer = null, NameValueCollection additional = null);

        Task DownloadAttachment(string file, string envId, string attachmentId = null, int? docNum = null, int? version = null, bool? addToRecent = null, bool? chunkedTransfer = null, NameValueCollection additional = null);

        Task<DocumentModel> GetDocumentInfo(string documentId, List<OptionalAttributes> requestedAttributes = null, NameValueCollection extraQueryArguments = null);

        /// <summary>
        /// This is the only write that returns an OperationResult; its optional flags default to
        /// false and its strings to null.
        /// </summary>
        Task<OperationResult<NdDocumentStat>> PutDocument(bool newVersion, string documentId, bool addToRecent, int version, string docLocation, string repositoryId, string description = null, string extension = null,
            bool contentServerSupported = false, bool isSubVersion = false, string verName = null, bool isOfficial = false, DateTime? modified = null);

        Task PutCreModInfo(string documentId, NdDocumentInformation data, ICollection<string> requestedAttributes = null, NameValueCollection extraQueryArguments = null);

        Task<NdVersionInformation> VersionInfo(string documentId, string version);

        Task<object> CheckInDocument(string documentId);
    }
}

using ZentaNor.Rest.Contracts.Controllers.V2;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using System;
using System.Collections.Generic;
using System.IO;

namespace ZentaNor.Rest.Contracts.Controllers.V2
{
    /// <summary>documents both in workspaces and folders</summary>
    public interface IDocument
    {
        /// <summary> Returns a list of ZentaNor or folders that were recently opened or edited by the user.</summary>
        /// <param name="type">determines the type of document, recent or predicted</param>
        /// <param name="skip">used to skip a specific number of items returned</param>
        /// <param name="extensionsFilter">list of file extensions to use with the type filter.</param>
        /// <param name="top">the maximum items to be returned</param>
        /// <param name="attributes">array of specific profile attribute ids to return in the original record format.</param>
        /// <param name="select">fields to be returned in result</param> 
        /// <param name="sortingField">determines how to sort email results: by DocDate, Subject, From, or Date. If this value is not specified, then results are sorted by their original order</param>
        /// <param name="sortingDirection">determines the direction to sort the email results in.
        /// </param> 
        OperationResult<ListViewResponse> Recent(RecentDocumentType type, string extensionsFilter, int top, int? skip, System.Collections.Generic.List<int> attributes, System.Collections.Generic.IList<OptionalAttributes> select = null, int? sortingField = null, SortingDirection? sortingDirection = null, System.Threading.CancellationToken token = default);

        /// <summary> retrieves all information on a document or folder. This method also returns a set of preferences for the document. </summary> 
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1716:Identifiers should not match keywords", Justification = "Part of the API specification")]
        OperationResult<DocumentModel> Info(string id, IEnumerable<OptionalAttributes> select, System.Threading.CancellationToken token = default);

        /// <summary>
        /// Allows a user to place a Legal Hold on a Net-Document in the ZentaNor Vault.
        /// The comment should describe why the Net-Document was placed on Legal Hold.
        /// You can call the Info method to determine if a Legal Hold is currently set on a Net-Document and
        /// view the associated comments.
        /// </summary>

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1716:Identifiers should not match keywords", Justification = "Part of the API specification")]
        OperationResult Lock(string id, string comment);

        /// <summary>
        /// Allows a user to remove a Legal Hold on a Net-Document in the ZentaNor Vault
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1716:Identifiers should not match keywords", Justification = "Part of the API specification")]
        OperationResult Unlock(string id);

        /// <summary>
        /// promote a Net-Document to the latest version. If <paramref name="versionNumber"/> is not specified then the latest version
        /// is used. When calling this method specifying a specific major version, the one with the greatest minor version will be used.
        /// </summary>
        OperationResult<DocumentModel> Promote(string id, int? versionNumber = null, List<OptionalAttributes> optionalAttributes = null);

        /// <summary>
        /// demote a Net-Document from latest version. If <paramref name="versionNumber"/> is not specified then the previous version
        /// to the current is used. When calling this method specifying a specific major version, the one in that version range
        /// with the greatest minor version will be used.
        /// </summary>
        OperationResult<DocumentModel> Demote(string id, int? versionNumber = null, List<OptionalAttributes> optionalAttributes = null);

        /// <summary>Returns a list of ZentaNor that ZentaNor AI algorithms discovered, based on several criteria.</summary>
        /// <remarks>Enterprise Accounts Only</remarks>
        OperationResult<PredictedDocumentsResponse> Predicted(System.Threading.CancellationToken token = default);

        /// <summary>updates the attributes of a file attachment</summary>
        OperationResult<DocumentAttachment> UpdateDocumentAttachment(string documentId,
                                                                                               string attachmentName,
                                                                                               string attachmentExtension,
                                                                                               string attachmentDescription,
                                                                                               string sourceFileName,
                                                                                               string attachmentType = null);

        /// <summary>
        /// Creates a copy of a Net-Document. Data copied from the original document includes
        /// Document Name, Version Label, Storage Class (DOS, WPO-CI), Document Mod, and all Attributes.
        /// Fields that will have different values than the original doc include Document ID, Author, Editor,
        /// Document Date, Created, Modified, LastAccessed and entries in the AuditTrail List.
        /// </summary>
        /// <param name="documentId">the ID of the Net-Document being copied.</param>
        ///  <param name="copyDocumentRequest">the copy document request payload</param> 
        OperationResult<DocumentModel> CreateDocumentCopy(string documentId, CopyDocumentRequest copyDocumentRequest);

        /// <summary>
        /// This operation initiates a multipart upload process on the ZentaNor platform and returns an upload ID.
        /// This upload ID must be used for all subsequent UploadDocumentPart and CompleteMultipartUpload operations.
        /// </summary>
        OperationResult<Guid> InitiateMultipartUpload(string documentId, int? versionNumber, DateTime? ifUnmodifiedSince, InitiateMultipartUploadArguments uploadArguments, string checksumAlgorithm, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Uploads the file content of a document in parts for a multipart upload process.
        /// The file part being uploaded can be between 5MB and 02GB in size except for the last part that can be any size.
        /// All the parts must be of the same size.
        /// The number of parts provided in subsequent call for the same upload id must continue the sequence started in the first call.
        /// Any parts with the same part number as previously uploaded parts will overwrite the previously uploaded part.
        /// This call must include a header in the format: Content-Type, multipart/form-data;boundary=AaB03x
        /// </summary>
        /// <param name="partNumber">The file part number 1-10000 to create the file part being uploaded</param>
        OperationResult UploadDocumentPart(Guid uploadId, int partNumber, Func<Stream> contentStreamRetrieveFunc, bool isLast, string checksum, string checksumAlgorithm, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Completes a multipart upload process by assembling all the file parts based on the upload id into the document content.
        /// </summary>
        /// <returns>document content</returns>
        OperationResult<DocumentModel> CompleteMultipartUpload(Guid uploadId, IEnumerable<FinalizeUploadPartChecksumModel> uploadedPartsData, IList<OptionalAttributes> selectAttributes, string checksum, System.Threading.CancellationToken cancellationToken);
    }
}

/*
 * Remote document service calls used during an import: creating folders, documents and emails in a
 * destination, uploading content, purging or deleting documents, reading ACL inheritance and the
 * user's membership, and posting log events. Every call is asynchronous and takes a
 * CancellationToken, which is optional only in PutCreModInfo.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.DocumentImport.DAL.Models;
using System.Collections.Generic;

namespace ZentaNor.DocumentImport.Contracts.Interfaces
{
    public interface IDocumentImportRestApiService
    {
        Task<NdDocumentInformation> CreateFolderAsync(string folderName, string destinationId, CancellationToken cancellationToken);
        Task<NdDocumentInformation> SearchExistingFolderByNameAsync(string folderName, string containerId, CancellationToken cancellationToken);
        Task<AclInheritanceResponse> GetContainerInheritanceAclAsync(string containerId, CancellationToken cancellationToken);

        /// <summary>
        /// allowImportToClosedAttributes has the same name as the flag in
        /// IDocumentImportConfiguration, but here it is passed with each call rather than read from
        /// configuration.
        /// </summary>
        Task<NdDocumentInformation> CreateDocumentAsync(string name, string destinationId, List<ProfileAttribute> attributes, bool allowImportToClosedAttributes, CancellationToken cancellationToken);
        /// <summary>
        /// Takes the same parameters as CreateDocumentAsync, plus email metadata already serialized
        /// to a JSON string.
        /// </summary>
        Task<NdDocumentInformation> CreateEmailAsync(string name, string destinationId, List<ProfileAttribute> attributes, bool allowImportToClosedAttributes, string emailMetadataJson, CancellationToken cancellationToken);
        Task<DocumentModel> GetDocumentInfoAsync(string documentId, CancellationToken cancellationToken);
        /// <summary>
        /// The caller supplies the content hash and its algorithm name; nothing here computes them
        /// from filePath. entityId is the same kind of Guid that
        /// IDocumentImportStorageService.GetEntityAsync looks up.
        /// </summary>
        Task<string> UploadDocumentAsync(string envelopeId, string filePath, long fileSize, Guid entityId, string contentHash, string contentHashAlgorithm, bool persistEmailMetadata, bool persistLastModified, DateTime createdDate, DateTime modifiedDate, CancellationToken cancellationToken);
        Task PurgeDocumentAsync(string documentId, CancellationToken cancellationToken);
        Task DeleteDocumentAsync(string documentId, CancellationToken cancellationToken);

        Task<bool> LogToSplunk(List<string> events, CancellationToken cancellationToken);

        Task<MembershipModel> GetUserMembershipAsync(CancellationToken cancellationToken);
        Task PutCreModInfo(string documentId, NdDocumentInformation data, CancellationToken token = default);
    }
}

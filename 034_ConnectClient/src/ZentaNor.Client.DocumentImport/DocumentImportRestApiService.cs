/*
 * Wraps each REST call that the document import makes in a new DocumentImportRestApiContext, which
 * lives exactly as long as that call, so the per-call settings and the progress tracker are in
 * force while the call runs. Most async methods go through the two CallAsync helpers. These run
 * the call on the thread pool and turn a failed OperationResult into an exception. The folder
 * search, the upload and the log call run their own Task.Run blocks, to add paging, context
 * properties or a plain success flag. The three multipart methods are synchronous and return the
 * OperationResult unconverted, so their caller must handle failures.
 */
namespace ZentaNor.Client.DocumentImport
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Common.Contracts.Interfaces;
    using Contexts.Interfaces;
    using ZentaNor.DocumentImport.Contracts.Interfaces;
    using ZentaNor.DocumentImport.DAL.Models;
    using ZentaNor.DocumentImport.Extensions;
    using ZentaNor.DocumentUploader.Contracts.Interfaces;
    using Rest.Contracts.Controllers;
    using Rest.Contracts.Enums.V2;
    using Rest.Contracts.Models;
    using Rest.Contracts.Models.V1;
    using Rest.Contracts.Models.V2;
    using Rest.Infrastructure.Interfaces;

    /// <summary>
    /// The REST calls of the document import, each made in a <see cref="DocumentImportRestApiContext"/> so that the import's
    /// progress tracker follows the uploads; it also serves the multipart uploads that the import starts.
    /// </summary>
    public class DocumentImportRestApiService : IDocumentImportRestApiService, IDocumentUploaderRestApiService
    {
        /// <summary>
        /// The facade issues every call; the other four dependencies are used only by CreateContext
        /// to build each call's context.
        /// </summary>
        private readonly IRestApiFacade restApiFacade;
        private readonly IContextManager<IRestApiContext> restApiContextManager;
        private readonly IHostSettingsProvider hostSettingsProvider;
        private readonly IProgressTracker progressTracker;
        private readonly IRestClientConfiguration restClientConfiguration;

        public DocumentImportRestApiService(
            IRestApiFacade restApiFacade,
            IContextManager<IRestApiContext> restApiContextManager,
            IHostSettingsProvider hostSettingsProvider,
            IProgressTracker progressTracker,
            IRestClientConfiguration restClientConfiguration)
        {
            this.restApiFacade = restApiFacade;
            this.restApiContextManager = restApiContextManager;
            this.hostSettingsProvider = hostSettingsProvider;
            this.progressTracker = progressTracker;
            this.restClientConfiguration = restClientConfiguration;
        }

        /// <summary>
        /// The ancestry lookup runs inside the same context as the folder creation. The first
        /// ancestor of type Cabinet supplies the cabinet id; if the ancestry has no cabinet, null
        /// is passed instead.
        /// </summary>
        public Task<NdDocumentInformation> CreateFolderAsync(string folderName, string destinationId, CancellationToken cancellationToken) =>
            CallAsync(() =>
            {
                var cabinetId = restApiFacade.V2.Container.GetAncestry(destinationId).ToResultOrException(true)
                    .FirstOrDefault(container => container.Type == ContainerType.Cabinet)?.Id;
                return restApiFacade.V1.Folder.CreateFolder(folderName, destinationId, cabinetId, token: cancellationToken);
            }, cancellationToken);

        public Task<NdDocumentInformation> SearchExistingFolderByNameAsync(string folderName, string containerId, CancellationToken cancellationToken) =>
            Task.Run(() =>
            {
                // One context covers every page. Paging uses the server's skip token, and names
                // are matched ignoring case. A match on any page ends the search with that
                // folder's info; a page without a Next token ends it with null. Example: page one
                // has no match and returns Next "p2"; "p2" is sent back, and "INVOICES" on page
                // two matches a search for "Invoices".
                using (CreateContext())
                {
                    string skipToken = null;
                    do
                    {
                        var content = restApiFacade.V1.Folder.GetFolderContent(containerId, true, null, null, skipToken, cancellationToken).ToResultOrException(true);
                        // A page with no item list gives no match, and paging goes on with its
                        // Next token.
                        var folder = content.NdContentItemWithAttributes?.FirstOrDefault(item =>
                            string.Equals(item.StandardAttributes.Name, folderName, StringComparison.OrdinalIgnoreCase));
                        if (folder != null)
                        {
                            return restApiFacade.V1.Folder.GetFolderInfo(folder.StandardAttributes.Id, cancellationToken).ToResultOrException(true);
                        }

                        skipToken = content.Next;
                    }
                    while (!string.IsNullOrEmpty(skipToken));

                    return null;
                }
            }, cancellationToken);

        /// <summary>
        /// An empty profile value list is sent with the request.
        /// </summary>
        public Task<AclInheritanceResponse> GetContainerInheritanceAclAsync(string containerId, CancellationToken cancellationToken) =>
            CallAsync(() => restApiFacade.V2.Container.GetInheritedACL(containerId, new List<ProfileValue>(), cancellationToken), cancellationToken);

        /// <summary>
        /// Null attributes are passed on as null; otherwise each one is converted to its REST
        /// model. The caller's choice about closed attributes is forwarded as allowClosed.
        /// </summary>
        public Task<NdDocumentInformation> CreateDocumentAsync(string name, string destinationId, List<ProfileAttribute> attributes, bool allowImportToClosedAttributes, CancellationToken cancellationToken) =>
            CallAsync(() => restApiFacade.V1.Document.CreateDocument(destinationId, false, name, attributes?.Select(attribute => attribute.ToRestModel()), null, false, false,
                token: cancellationToken, allowClosed: allowImportToClosedAttributes), cancellationToken);

        public Task<NdDocumentInformation> CreateEmailAsync(string name, string destinationId, List<ProfileAttribute> attributes, bool allowImportToClosedAttributes, string emailMetadataJson, CancellationToken cancellationToken) =>
            CallAsync(() => restApiFacade.V1.Document.CreateMessage(destinationId, false, name, null, attributes?.Select(attribute => attribute.ToRestModel()), null, emailMetadataJson, null, false, false,
                cancellationToken, allowClosed: allowImportToClosedAttributes), cancellationToken);

        public Task<DocumentModel> GetDocumentInfoAsync(string documentId, CancellationToken cancellationToken) =>
            CallAsync(() => restApiFacade.V2.Document.Info(documentId, null, cancellationToken), cancellationToken);

        public Task<string> UploadDocumentAsync(string envelopeId, string filePath, long fileSize, Guid entityId, string contentHash, string contentHashAlgorithm, bool persistEmailMetadata, bool persistLastModified, DateTime createdDate, DateTime modifiedDate, CancellationToken cancellationToken) =>
            Task.Run(() =>
            {
                using (var context = CreateContext())
                {
                    // The entity id and file size are put on the context before the upload starts,
                    // so they are present for the whole call. The content is sent as version 1 of
                    // the envelope, and the checksum from the result is returned.
                    context.SetProperty(DocumentImportProgressTracker.EntityIdProperty, entityId);
                    context.SetProperty(DocumentImportProgressTracker.EntityFileSizeProperty, fileSize);
                    return restApiFacade.V1.Document.UpdateDocumentVersion(envelopeId, 1, filePath, modifiedDate, false, persistLastModified, persistEmailMetadata, false,
                            modified: modifiedDate, token: cancellationToken, checksumAlgorithm: contentHashAlgorithm, checksum: contentHash)
                        .ToResultOrException(true).Checksum;
                }
            }, cancellationToken);

        public Task PurgeDocumentAsync(string documentId, CancellationToken cancellationToken) =>
            CallAsync(() => restApiFacade.V1.Document.PurgeDocument(documentId, cancellationToken), cancellationToken);

        public Task DeleteDocumentAsync(string documentId, CancellationToken cancellationToken) =>
            CallAsync(() => restApiFacade.V1.Document.DeleteDocument(documentId, cancellationToken), cancellationToken);

        public Task<bool> LogToSplunk(List<string> events, CancellationToken cancellationToken) =>
            Task.Run(() =>
            {
                using (CreateContext())
                {
                    // Unlike CallAsync, a failed log call does not throw; the task's result is
                    // only the success flag.
                    return restApiFacade.V2.Service.LogToSplunk(events, cancellationToken).IsSuccessful;
                }
            }, cancellationToken);

        public Task<MembershipModel> GetUserMembershipAsync(CancellationToken cancellationToken) =>
            CallAsync(() => restApiFacade.V2.User.GetMembership(null, new[] { Membership.IncludeRepositoryInformation, Membership.IncludeCabinetInformation }, cancellationToken), cancellationToken);

        public Task PutCreModInfo(string documentId, NdDocumentInformation data, CancellationToken token = default) =>
            CallAsync(() => restApiFacade.V1.Document.PutCreModInfo(documentId, data, token: token), token);

        public OperationResult<Guid> InitiateMultipartUpload(string documentId, int? versionNumber, DateTime? ifUnmodifiedSince, InitiateMultipartUploadArguments uploadArguments, string checksumAlgorithm, CancellationToken cancellationToken = default)
        {
            // Each multipart step opens its own context for one call, and the OperationResult is
            // returned as is.
            using (CreateContext())
            {
                return restApiFacade.V2.Document.InitiateMultipartUpload(documentId, versionNumber, ifUnmodifiedSince, uploadArguments, checksumAlgorithm, cancellationToken);
            }
        }

        public OperationResult UploadDocumentPart(Guid uploadId, int partNumber, Func<Stream> contentStreamRetrieveFunc, bool isLast, string checksum, string checksumAlgorithm, CancellationToken cancellationToken = default)
        {
            using (CreateContext())
            {
                return restApiFacade.V2.Document.UploadDocumentPart(uploadId, partNumber, contentStreamRetrieveFunc, isLast, checksum, checksumAlgorithm, cancellationToken);
            }
        }

        public OperationResult<DocumentModel> CompleteMultipartUpload(Guid uploadId, IEnumerable<FinalizeUploadPartChecksumModel> uploadedPartsData, IList<OptionalAttributes> selectAttributes, string checksum, CancellationToken cancellationToken = default)
        {
            using (CreateContext())
            {
                return restApiFacade.V2.Document.CompleteMultipartUpload(uploadId, uploadedPartsData, selectAttributes, checksum, cancellationToken);
            }
        }

        /// <summary>
        /// Builds a new context for each call; every caller disposes it with using, which ends it
        /// when the call returns or throws.
        /// </summary>
        private DocumentImportRestApiContext CreateContext() =>
            new DocumentImportRestApiContext(restApiContextManager, hostSettingsProvider, progressTracker, restClientConfiguration);

        /// <summary>
        /// Passing the token to Task.Run means an already cancelled token cancels the task before
        /// the call runs. The result is unwrapped with ToResultOrException(true) while the context
        /// is still open.
        /// </summary>
        private Task<T> CallAsync<T>(Func<OperationResult<T>> call, CancellationToken cancellationToken) =>
            Task.Run(() =>
            {
                using (CreateContext())
                {
                    return call().ToResultOrException(true);
                }
            }, cancellationToken);

        /// <summary>
        /// The variant for calls that return no value; ThrowException(true) runs before the context
        /// is disposed.
        /// </summary>
        private Task CallAsync(Func<OperationResult> call, CancellationToken cancellationToken) =>
            Task.Run(() =>
            {
                using (CreateContext())
                {
                    call().ThrowException(true);
                }
            }, cancellationToken);
    }
}

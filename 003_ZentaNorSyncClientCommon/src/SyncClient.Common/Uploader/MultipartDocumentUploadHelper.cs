/*
 * Uploads the contents of a temporary file to the document service through a multipart uploader,
 * either into an existing version, into the current official version, as a new version, or into a
 * freshly created document. Each public method fetches the current user id, wraps the file in a
 * content provider, builds the initiate arguments and creates an uploader with a new GUID cleanup
 * key. ExecuteUpload then runs the uploader synchronously, and the resulting DocumentModel is
 * converted into the caller's response type with the checksum copied across. A failed step returns
 * its OperationResult wrapped with a null payload instead of continuing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.TempFile;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;
using IFileInfoHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IFileInfoHelper;

namespace ZentaNor.SyncClient.Common.DocumentUploader
{
    /// <summary>
    /// Holds no per-upload state; everything an upload needs is built inside each call, so one
    /// instance can serve separate uploads.
    /// </summary>
    public class MultipartDocumentUploadHelper : Interfaces.IMultipartDocumentUploadHelper
    {
        private readonly IMultipartDocumentUploaderFactory multipartDocumentUploaderFactory;
        private readonly IDocumentUploaderRestApiService documentUploaderRestApiService;
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly IResponseConverter<NdDocumentStat, DocumentModel> ndDocumentStatConverter;
        private readonly IResponseConverter<NdDocumentInformation, DocumentModel> ndDocumentInformationConverter;
        private readonly IUserAdapter userAdapter;
        private readonly IRestApiFacade restApiFacade;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly IDocumentUploaderStorageService documentUploaderStorageService;
        private readonly IDocumentUploaderCleanupService documentUploaderCleanupService;
        /// <summary>
        /// Passed to the V2 Info call so the response carries the Versions block that
        /// UploadOfficialVersion reads the official version number from.
        /// </summary>
        private static readonly List<OptionalAttributes> officialVersionsAttributesList = new List<OptionalAttributes>
        {
            OptionalAttributes.Versions,
        };

        /// <summary>
        /// Only stores the dependencies; it does no validation, so a null argument surfaces later
        /// when the matching member is first used.
        /// </summary>
        public MultipartDocumentUploadHelper(IMultipartDocumentUploaderFactory multipartDocumentUploaderFactory, 
            IDocumentUploaderRestApiService documentUploaderRestApiService,
            IFileInfoHelper fileInfoHelper,
            IResponseConverter<NdDocumentStat, DocumentModel> ndDocumentStatConverter,
            IResponseConverter<NdDocumentInformation, DocumentModel> ndDocumentInformationConverter,
            IUserAdapter userAdapter,
            IRestApiFacade restApiFacade,
            IEnvironmentHelper environmentHelper,
            IDocumentUploaderStorageService documentUploaderStorageService,
            IDocumentUploaderCleanupService documentUploaderCleanupService)
        {
            this.multipartDocumentUploaderFactory = multipartDocumentUploaderFactory;
            this.documentUploaderRestApiService = documentUploaderRestApiService;
            this.fileInfoHelper = fileInfoHelper;
            this.ndDocumentStatConverter = ndDocumentStatConverter;
            this.ndDocumentInformationConverter = ndDocumentInformationConverter;
            this.userAdapter = userAdapter;
            this.restApiFacade = restApiFacade;
            this.environmentHelper = environmentHelper;
            this.documentUploaderStorageService = documentUploaderStorageService;
            this.documentUploaderCleanupService = documentUploaderCleanupService;
        }

        public OperationResult<NdDocumentStat> UploadVersion(string id, int version, string replicaId, ITempFile file, DateTime? ifUnmodifiedSince, CancellationToken cancellationToken = default)
        {
            var contentProvider = new DocumentUploaderFileContentProvider(file, fileInfoHelper);
            // The extension comes from the file's original path rather than the temp file's own
            // path, and per the helper's name it has no leading dot.
            var extension = environmentHelper.GetFileExtensionWithoutLeadingDot(file.OriginalFilePath);
            var arguments = GetUploadArguments(contentProvider, MultipartUploadAction.Upload, extension);
            var userIdResult = userAdapter.GetCurrentUserId();
            // On failure nothing has been sent to the server yet, so the user-id error is returned
            // as is.
            if (!userIdResult.IsSuccessful)
            {
                return new OperationResult<NdDocumentStat>(userIdResult, null);
            }

            // A new key per call ties the uploader's stored data to this attempt, so
            // ExecuteUpload's cleanup removes only this upload's data.
            var cleanupKey = Guid.NewGuid().ToString();
            // ExecuteUpload blocks until the upload finishes or throws, so the using block
            // disposes the uploader only after the upload is over.
            using (var fileUploader = multipartDocumentUploaderFactory.CreateUploader(
                       documentUploaderRestApiService,
                       contentProvider,
                       id.TrimEnvelopeId(),
                       version,
                       ifUnmodifiedSince,
                       userIdResult.Result,
                       arguments,
                       cleanupKey))
            {
                return ExecuteUpload(fileUploader, cleanupKey, cancellationToken).ContinueWith(documentModel => ConvertToNdDocumentStatWithChecksumData(documentModel));
            }
        }

        /// <summary>
        /// Works like UploadVersion, but the target version is the document's current official
        /// version as reported by the server, not a caller-supplied number.
        /// </summary>
        public OperationResult<NdDocumentStat> UploadOfficialVersion(string id, string replicaId, ITempFile file, DateTime? ifUnmodifiedSince, CancellationToken cancellationToken = default)
        {
            var contentProvider = new DocumentUploaderFileContentProvider(file, fileInfoHelper);
            var extension = environmentHelper.GetFileExtensionWithoutLeadingDot(file.OriginalFilePath);
            var arguments = GetUploadArguments(contentProvider, MultipartUploadAction.Upload, extension);

            var userIdResult = userAdapter.GetCurrentUserId();
            if (!userIdResult.IsSuccessful)
            {
                return new OperationResult<NdDocumentStat>(userIdResult, null);
            }

            // This lookup uses the id as given, while the uploader below receives the trimmed
            // envelope id.
            var documentGetResponse = restApiFacade.V2.Document.Info(id, officialVersionsAttributesList);
            if (!documentGetResponse.IsSuccessful)
            {
                // A failed lookup stops the upload before any uploader is created, so no cleanup
                // key is needed yet.
                return new OperationResult<NdDocumentStat>(documentGetResponse, null);
            }

            var cleanupKey = Guid.NewGuid().ToString();
            using (var fileUploader = multipartDocumentUploaderFactory.CreateUploader(
                       documentUploaderRestApiService,
                       contentProvider,
                       id.TrimEnvelopeId(),
                       documentGetResponse.Result.Versions.Official,
                       ifUnmodifiedSince,
                       userIdResult.Result,
                       arguments,
                       cleanupKey))
            {
                return ExecuteUpload(fileUploader, cleanupKey, cancellationToken).ContinueWith(documentModel => ConvertToNdDocumentStatWithChecksumData(documentModel));
            }
        }

        /// <summary>
        /// The caller supplies the extension here instead of having it derived from the file path,
        /// and isOfficial set to true adds the Official option to the upload.
        /// </summary>
        public OperationResult<NdDocumentStat> UploadNewVersion(string id, ITempFile tempFile, string extension, bool isOfficial, CancellationToken cancellationToken = default)
        {
            var contentProvider = new DocumentUploaderFileContentProvider(tempFile, fileInfoHelper);
            var arguments = GetUploadArguments(contentProvider, MultipartUploadAction.Upload, extension, isOfficial);

            var userIdResult = userAdapter.GetCurrentUserId();
            if (!userIdResult.IsSuccessful)
            {
                return new OperationResult<NdDocumentStat>(userIdResult, null);
            }

            var cleanupKey = Guid.NewGuid().ToString();
            // Uses the factory's new-version path; no target version number is given, and the
            // server-side version comes back in the resulting DocumentModel.
            using (var fileUploader = multipartDocumentUploaderFactory.CreateUploaderForNewVersion(
                       documentUploaderRestApiService,
                       contentProvider,
                       id.TrimEnvelopeId(),
                       null,
                       userIdResult.Result,
                       arguments,
                       cleanupKey))
            {
                // Besides the checksum, this conversion copies the model's Version into NewVersion
                // so the caller learns which version was created.
                return ExecuteUpload(fileUploader, cleanupKey, cancellationToken).ContinueWith(documentModel => ConvertToNdDocumentStatWithChecksumAndNewVersionData(documentModel));
            }
        }

        /// <summary>
        /// The user id is checked first, so an unavailable user never causes a document to be
        /// created on the server.
        /// </summary>
        public OperationResult<NdDocumentInformation> CreateAndUploadNewDocument(
            string parentDirectoryId, 
            string replicaId,
            ITempFile tempFile,
            string fileName,
            bool addToRecent,
            DateTime createdDateUtc,
            DateTime modifiedDateUtc,
            CancellationToken cancellationToken = default)
        {
            var userIdResult = userAdapter.GetCurrentUserId();
            if (!userIdResult.IsSuccessful)
            {
                return new OperationResult<NdDocumentInformation>(userIdResult, null);
            }

            var contentProvider = new DocumentUploaderFileContentProvider(tempFile, fileInfoHelper);
            // Resolves a document and version to upload into first; the upload itself runs only
            // inside this continuation.
            return GetNewDocumentForMultipartUpload(contentProvider, fileName, parentDirectoryId, replicaId, addToRecent, createdDateUtc, modifiedDateUtc).ContinueWith(info =>
            {
                var extension = environmentHelper.GetFileExtensionWithoutLeadingDot(tempFile.OriginalFilePath);
                // This is the only path that sends a modified date with the upload arguments.
                var arguments = GetUploadArguments(contentProvider, MultipartUploadAction.Upload, extension, modifiedDate: modifiedDateUtc);
                var cleanupKey = Guid.NewGuid().ToString();
                using (var fileUploader = multipartDocumentUploaderFactory.CreateUploader(
                           documentUploaderRestApiService,
                           contentProvider,
                           info.DocumentEnvelopeId,
                           info.Version,
                           null,
                           userIdResult.Result,
                           arguments,
                           cleanupKey))
                {
                    // On failure the target document is deleted, whether it was created in this
                    // call or reused from a stored upload record.
                    return ExecuteUpload(fileUploader, cleanupKey, cancellationToken, () => restApiFacade.V1.Document.DeleteDocument(info.DocumentEnvelopeId));
                }
            }).ContinueWith(documentModel => ConvertToNdDocumentInformationWithChecksumData(documentModel));
        }

        /// <summary>
        /// Returns the document and version to upload into: an unfinished stored upload for the
        /// same content source is reused, otherwise a new document is created through the V1 API.
        /// </summary>
        private OperationResult<MultipartUploadCreatedDocumentInfo> GetNewDocumentForMultipartUpload(
            DocumentUploaderFileContentProvider contentProvider,
            string fileName,
            string parentDirectoryId, 
            string replicaId,
            bool addToRecent,
            DateTime createdDateUtc,
            DateTime modifiedDateUtc)
        {
            // Matches on the provider's SourceId and any status other than Successful; if several
            // records match, the first one returned is used.
            var existingMultipartUploadDocumentInfo = documentUploaderStorageService.GetUploadEntity(i => string.Equals(i.ContentSourceId, contentProvider.SourceId) && i.Status != ZentaNor.DocumentUploader.DAL.Models.Enumerations.UploadStatus.Successful).FirstOrDefault();
            if (existingMultipartUploadDocumentInfo != null)
            {
                return OperationResult.Successful(new MultipartUploadCreatedDocumentInfo(
                    existingMultipartUploadDocumentInfo.DocumentId,
                    existingMultipartUploadDocumentInfo.VersionNumber.Value));
            }

            // A new document is uploaded into at its OfficialVersion, with the envelope id trimmed
            // the same way as the ids passed by the other methods.
            return restApiFacade.V1.Document.CreateDocument(parentDirectoryId, replicaId, fileName, addToRecent, createdDateUtc, modifiedDateUtc)
                .ContinueWith(info => new MultipartUploadCreatedDocumentInfo(
                    info.DocInfo.Envelope.TrimEnvelopeId(),
                    info.DocInfo.OfficialVersion));
        }

        /// <summary>
        /// TotalSize is the provider's full length, so the server knows the whole size before any
        /// part is sent.
        /// </summary>
        private InitiateMultipartUploadArguments GetUploadArguments(
            IDocumentUploaderContentProvider contentProvider,
            MultipartUploadAction action, 
            string extension,
            bool? isOfficial = default,
            DateTime? modifiedDate = default)
        {
            var options = MultipartUploadOptions.None;
            // Both null and false leave Options as None; only an explicit true adds Official.
            if (isOfficial == true)
            {
                options |= MultipartUploadOptions.Official;
            }

            return new InitiateMultipartUploadArguments
            {
                TotalSize = contentProvider.Length,
                Extension = extension,
                Options = options,
                Action = action.ToString(),
                ModifiedDate = modifiedDate
            };
        }

        /// <summary>
        /// The checksum is assigned after conversion, so the uploaded model's checksum always
        /// replaces whatever the converter put in DocInfo.Checksum.
        /// </summary>
        private NdDocumentInformation ConvertToNdDocumentInformationWithChecksumData(DocumentModel documentModel)
        {
            var ndDocumentInformation = ndDocumentInformationConverter.Convert(documentModel);
            ndDocumentInformation.DocInfo.Checksum = documentModel.Checksum;

            return ndDocumentInformation;
        }

        /// <summary>
        /// Same checksum overwrite as above, applied to the flat NdDocumentStat.
        /// </summary>
        private NdDocumentStat ConvertToNdDocumentStatWithChecksumData(DocumentModel documentModel)
        {
            var ndDocumentStat = ndDocumentStatConverter.Convert(documentModel);
            ndDocumentStat.Checksum = documentModel.Checksum;

            return ndDocumentStat;
        }

        /// <summary>
        /// Builds on the checksum conversion and then adds the model's Version as NewVersion.
        /// </summary>
        private NdDocumentStat ConvertToNdDocumentStatWithChecksumAndNewVersionData(DocumentModel documentModel)
        {
            var ndDocumentStat = ConvertToNdDocumentStatWithChecksumData(documentModel);
            ndDocumentStat.NewVersion = documentModel.Version;
            return ndDocumentStat;
        }

        /// <summary>
        /// Bridges the asynchronous uploader to the synchronous API; GetAwaiter().GetResult()
        /// rethrows the original exception rather than an AggregateException.
        /// </summary>
        private OperationResult<DocumentModel> ExecuteUpload(IMultipartDocumentUploader uploader, string cleanupKey, CancellationToken cancellationToken, Action onFailAction = null)
        {
            try
            {
                var result = uploader.Upload(cancellationToken).GetAwaiter().GetResult();
                // A null result counts as a failure here as well as an unsuccessful one, and the
                // result, which may be null, is still returned after cleanup.
                if (result?.IsSuccessful != true)
                {
                    onFailAction?.Invoke();
                }

                // Cleanup runs after both successful and failed results, so stored data for this
                // key does not outlive the call.
                documentUploaderCleanupService.Cleanup(cleanupKey);
                return result;
            }
            catch(Exception e)
            {
                // A cancellation is rethrown before the fail action and cleanup, so neither runs:
                // the document stays and the key's stored data is kept.
                if (e.IsCancellationException())
                {
                    throw;
                }

                // For any other exception the fail action runs first and then cleanup, mirroring
                // the failed-result path before the exception is rethrown.
                onFailAction?.Invoke();
                documentUploaderCleanupService.Cleanup(cleanupKey);
                throw;
            }
        }
    }

    /// <summary>
    /// Immutable pair naming the document envelope id and the version number that a new-document
    /// upload should write into.
    /// </summary>
    internal class MultipartUploadCreatedDocumentInfo
    {
        internal MultipartUploadCreatedDocumentInfo(string documentEnvelopeId, int version)
        {
            DocumentEnvelopeId = documentEnvelopeId;
            Version = version;
        }

        public string DocumentEnvelopeId { get; private set; }

        public int Version  { get; private set; }
    }
}

/*
 * Builds multipart uploaders from a REST service, a content provider, a document id, a user id,
 * upload arguments and a cleanup key.
 */
using System;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.DocumentUploader.Contracts.Interfaces
{
    public interface IMultipartDocumentUploaderFactory
    {
        /// <summary>
        /// Takes a non-nullable version number, although
        /// IDocumentUploaderRestApiService.InitiateMultipartUpload accepts a nullable one.
        /// </summary>
        IMultipartDocumentUploader CreateUploader(IDocumentUploaderRestApiService restApiService,
                                                  IDocumentUploaderContentProvider contentProvider,
                                                  string documentId,
                                                  int versionNumber,
                                                  DateTime? ifUnmodifiedSince,
                                                  string userId,
                                                  InitiateMultipartUploadArguments uploadArguments,
                                                  string cleanupKey);

        /// <summary>
        /// Same inputs as CreateUploader but with no version number; cleanupKey is a plain string,
        /// like the argument of IDocumentUploaderCleanupService.Cleanup.
        /// </summary>
        IMultipartDocumentUploader CreateUploaderForNewVersion(IDocumentUploaderRestApiService restApiService,
                                                               IDocumentUploaderContentProvider contentProvider,
                                                               string documentId,
                                                               DateTime? ifUnmodifiedSince,
                                                               string userId,
                                                               InitiateMultipartUploadArguments uploadArguments,
                                                               string cleanupKey);
    }
}

/*
 * Contract for the REST calls of a multipart upload: open an upload, send its parts, then complete
 * it. The Guid returned by the first call has the type that the other two calls take as uploadId,
 * so a caller threads it through every step. Each call returns an OperationResult and accepts an
 * optional cancellation token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.DocumentUploader.Contracts.Interfaces
{
    public interface IDocumentUploaderRestApiService
    {
        /// <summary>
        /// Takes a nullable version number and an optional unmodified-since time alongside the
        /// upload arguments; the checksum algorithm is passed by name as a string.
        /// </summary>
        OperationResult<Guid> InitiateMultipartUpload(string documentId,
                                                      int? versionNumber,
                                                      DateTime? ifUnmodifiedSince,
                                                      InitiateMultipartUploadArguments uploadArguments,
                                                      string checksumAlgorithm,
                                                      CancellationToken cancellationToken = default);

        /// <summary>
        /// Content comes as a factory, so the stream is obtained by calling it rather than handed
        /// over already open; isLast marks the final part.
        /// </summary>
        OperationResult UploadDocumentPart(Guid uploadId,
                                           int partNumber,
                                           Func<Stream> contentStreamRetrieveFunc,
                                           bool isLast,
                                           string checksum,
                                           string checksumAlgorithm,
                                           CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the per-part checksum data collected from the uploaded parts plus an overall
        /// checksum, and returns the resulting document model.
        /// </summary>
        OperationResult<DocumentModel> CompleteMultipartUpload(Guid uploadId,
                                                               IEnumerable<FinalizeUploadPartChecksumModel> uploadedPartsData,
                                                               IList<OptionalAttributes> selectAttributes,
                                                               string checksum,
                                                               CancellationToken cancellationToken = default);
    }
}

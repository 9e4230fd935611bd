/*
 * Declares the upload operations that send a temporary file's content to the server, either as a
 * version of an existing document or as a new document in a parent directory. Each returns an
 * OperationResult: the version uploads wrap document statistics and the new-document upload wraps
 * document information. Every method takes a CancellationToken that defaults to none, so callers
 * may leave it out.
 */
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.Infrastructure.TempFile;
using System;
using System.Threading;

namespace ZentaNor.SyncClient.Common.DocumentUploader.Interfaces
{
    public interface IMultipartDocumentUploadHelper
    {
        /// <summary>
        /// Targets an explicit version number next to the document and replica ids, and the
        /// nullable ifUnmodifiedSince lets a caller pass no date at all.
        /// </summary>
        OperationResult<NdDocumentStat> UploadVersion(string id, int version, string replicaId, ITempFile file, DateTime? ifUnmodifiedSince, CancellationToken cancellationToken = default);

        /// <summary>
        /// Same inputs as UploadVersion, but with no version number.
        /// </summary>
        OperationResult<NdDocumentStat> UploadOfficialVersion(string id, string replicaId, ITempFile file, DateTime? ifUnmodifiedSince, CancellationToken cancellationToken = default);

        /// <summary>
        /// Needs no replica id or date; the extension and the official flag come apart from the
        /// temp file.
        /// </summary>
        OperationResult<NdDocumentStat> UploadNewVersion(string id, ITempFile tempFile, string extension, bool isOfficial, CancellationToken cancellationToken = default);

        OperationResult<NdDocumentInformation> CreateAndUploadNewDocument(
            string parentDirectoryId,
            string replicaId,
            ITempFile tempFile,
            string fileName,
            bool addToRecent,
            DateTime createdDateUtc,
            DateTime modifiedDateUtc,
            CancellationToken cancellationToken = default);
    }
}

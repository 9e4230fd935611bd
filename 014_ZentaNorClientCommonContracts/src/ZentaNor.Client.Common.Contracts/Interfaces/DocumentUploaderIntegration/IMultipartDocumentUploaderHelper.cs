/*
 * Contract for uploading a local file as document content of an envelope in a multipart upload,
 * either onto an existing version or after creating a new version. Each operation comes in two
 * forms: one returns StorageItemInfo, and a generic one takes an IResponseConverter whose input is
 * a DocumentModel and whose output becomes the result payload. All results are wrapped in
 * OperationResult. Progress goes to a callback that receives UploadProgressChangedEventArgs.
 */
using ZentaNor.DocumentUploader.Contracts.Models;
using System;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Common.Contracts.Interfaces.DocumentUploaderIntegration
{
    public interface IMultipartDocumentUploaderHelper
    {
        /// <summary>
        /// Non-generic upload that returns StorageItemInfo. The parameters are a long positional
        /// list of strings and bools, so callers must keep the order exactly: swapping two bools
        /// such as persistEmailMetadata and persistLastModified still compiles. ifUnmodifiedSince
        /// is nullable, so null may be passed for it.
        /// </summary>
        OperationResult<StorageItemInfo> CallMultipartUpload(
            string envelopeId,
            int versionNumber,
            DateTime? ifUnmodifiedSince,
            string match,
            bool addToRecent,
            bool persistEmailMetadata,
            bool persistLastModified,
            bool setOfficial,
            string userId,
            string originalFileName,
            string filePath,
            Action<object, UploadProgressChangedEventArgs> progressCallback,
            bool checkoutRequired,
            bool cleanupFailedUploads,
            string cleanupKey);

        /// <summary>
        ///     Creates new document version and calls multipart upload
        /// </summary>
        /// <returns>Document info</returns>
        OperationResult<StorageItemInfo> CreateNewVersionAndCallMultipartUpload(
            string envelopeId,
            int versionNumber,
            DateTime? ifUnmodifiedSince,
            string match,
            string extension,
            string description,
            string versionName,
            bool isSubVersion,
            CheckOutState checkOutState,
            bool addToRecent,
            bool persistEmailMetadata,
            bool persistLastModified,
            bool setOfficial,
            string userId,
            string originalFileName,
            string filePath,
            Action<object, UploadProgressChangedEventArgs> progressCallback,
            bool checkoutRequired,
            bool cleanupFailedUploads,
            string cleanupKey);

        /// <summary>
        /// Takes the same parameter list as the non-generic CallMultipartUpload, plus converter, an
        /// IResponseConverter whose input type is DocumentModel. Its TOutput becomes the
        /// OperationResult payload, so the caller chooses the result shape instead of
        /// StorageItemInfo.
        /// </summary>
        OperationResult<TOutput> CallMultipartUpload<TOutput>(
            string envelopeId,
            int versionNumber,
            DateTime? ifUnmodifiedSince,
            string match,
            bool addToRecent,
            bool persistEmailMetadata,
            bool persistLastModified,
            bool setOfficial,
            string userId,
            string originalFileName,
            string filePath,
            Action<object, UploadProgressChangedEventArgs> progressCallback,
            IResponseConverter<TOutput, DocumentModel> converter,
            bool checkoutRequired,
            bool cleanupFailedUploads,
            string cleanupKey);

        /// <summary>
        ///     Creates new document version and calls multipart upload
        /// </summary>
        /// <returns>Document info</returns>
        OperationResult<TOutput> CreateNewVersionAndCallMultipartUpload<TOutput>(
            string envelopeId,
            int versionNumber,
            DateTime? ifUnmodifiedSince,
            string match,
            string extension,
            string description,
            string versionName,
            bool isSubVersion,
            CheckOutState checkOutState,
            bool addToRecent,
            bool persistEmailMetadata,
            bool persistLastModified,
            bool setOfficial,
            string userId,
            string originalFileName,
            string filePath,
            Action<object, UploadProgressChangedEventArgs> progressCallback,
            IResponseConverter<TOutput, DocumentModel> converter,
            bool checkoutRequired,
            bool cleanupFailedUploads,
            string cleanupKey);
    }
}

/*
 * Decides how a file of a given size may be uploaded: rejected as too big, sent in parts, or sent
 * in one request through the V1 path. The two public methods differ only in how they find the
 * target repository in the user's membership, by cabinet or by repository id, and pass that lookup
 * as a delegate so it runs only when needed.
 */
using System;
using System.Linq;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Common.Helpers
{
    public class RepositoryOptionsHelper:IRepositoryOptionsHelper
    {
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IDocumentUploaderConfiguration documentUploaderConfiguration;

        public RepositoryOptionsHelper(INdFileExplorerAdapter ndFileExplorerAdapter, IDocumentUploaderConfiguration documentUploaderConfiguration)
        {
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.documentUploaderConfiguration = documentUploaderConfiguration;
        }

        public UploadSizeValidationResult CheckUploadAllowedByCabinet(string cabinetId, long fileSize, long? maxSize = null)
        {
            // Waits on Result for the membership, so the caller blocks until it arrives; the
            // repository whose cabinets include cabinetId is used, or null if none does.
            return CheckUploadAllowed(
                () => ndFileExplorerAdapter
                    .GetMembership()
                    .ContinueWith(membership => membership.Repositories.FirstOrDefault(repo => repo.Cabinets.Any(cabinet => cabinet.Guid.Equals(cabinetId)))).Result,
                fileSize, maxSize);
        }

        public UploadSizeValidationResult CheckUploadAllowedRepositoryId(string repositoryId, long fileSize, long? maxSize = null)
        {
            return CheckUploadAllowed(
                () => ndFileExplorerAdapter
                    .GetMembership()
                    .ContinueWith(membership => membership.Repositories.FirstOrDefault(repo => repo.Guid.Equals(repositoryId))).Result,
                fileSize, maxSize);
        }

        private UploadSizeValidationResult CheckUploadAllowed(Func<RepositoryInformation> getRepositoryFunc, long fileSize, long? maxSize)
        {
            // The hard size limit is checked first, using maxSize when given.
            if (fileSize > (maxSize ?? FileInfoHelper.MaxDocumentUploadFileSize))
            {
                return UploadSizeValidationResult.TooBig;
            }

            // The repository lookup runs only for files at least as large as the configured
            // multipart minimum; a repository that is not found, or lacks LargeFileEnabled, falls
            // through to the V1 rule.
            if (fileSize >= documentUploaderConfiguration.MultipartUploadMinDocSize && getRepositoryFunc()?.Options.HasFlag(RepositoryOptions.LargeFileEnabled) == true)
            {
                return UploadSizeValidationResult.MultipartUpload;
            }

            // A file too large for V1 whose repository does not allow multipart upload is TooBig
            // even when it is under the overall limit.
            return fileSize < FileInfoHelper.MaxFileSizeForV1Upload ? UploadSizeValidationResult.V1Upload : UploadSizeValidationResult.TooBig;
        }
    }
}

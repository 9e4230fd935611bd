/*
 * Decides how a file of a given size may be uploaded: rejected as too big, sent as a multipart
 * upload, or sent as a V1 upload. Each public check wraps a repository lookup in a delegate,
 * finding the repository either through one of its cabinets or by its own id. CheckUploadAllowed
 * calls that delegate only once the size reaches the multipart threshold, so smaller files never
 * trigger the cached membership request.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.SyncClient.Common.Helpers;

namespace ZentaNor.SyncClient.Common.DocumentUploader
{
    public class RepositoryOptionsHelper : IRepositoryOptionsHelper
    {
        /// <summary>
        /// 30 * 60 = 1800, the lifetime handed to the result cache for the membership call.
        /// </summary>
        private const int MembershipLifeTime = 30 * 60;
        private readonly IRestApiFacade restApiFacade;
        private readonly IDocumentUploaderConfiguration documentUploaderConfiguration;
        private readonly IMethodResultCache restApiMethodResultCache;

        public RepositoryOptionsHelper(IRestApiFacade restApiFacade, IDocumentUploaderConfiguration documentUploaderConfiguration,
            IMethodResultCache restApiMethodResultCache)
        {
            this.restApiFacade = restApiFacade;
            this.documentUploaderConfiguration = documentUploaderConfiguration;
            this.restApiMethodResultCache = restApiMethodResultCache;
        }

        public UploadSizeValidationResult CheckUploadAllowedByCabinet(string cabinetId, long fileSize, long? maxSize = null)
        {
            var getRepoFunc = new System.Func<ZentaNor.Rest.Contracts.Models.V2.RepositoryInformation>(() =>
            {
                // Takes the first repository with a cabinet whose Guid equals cabinetId. With no
                // match the repository is null.
                return GetMembership().ContinueWith((MembershipModel membership) => membership.Repositories.
                   FirstOrDefault((RepositoryInformation repo) => repo.Cabinets.Any((CabinetInformation cabinet) => cabinet.Guid.Equals(cabinetId)))).Result;
            });
            return CheckUploadAllowed(getRepoFunc, fileSize, maxSize);
        }

        public UploadSizeValidationResult CheckUploadAllowedRepositoryId(string repositoryId, long fileSize, long? maxSize = null)
        {
            var getRepoFunc = new System.Func<ZentaNor.Rest.Contracts.Models.V2.RepositoryInformation>(() =>
            {
                return GetMembership().ContinueWith((MembershipModel membership) => membership.Repositories.
                   FirstOrDefault((RepositoryInformation repo) => repo.Guid.Equals(repositoryId))).Result;
            });
            return CheckUploadAllowed(getRepoFunc, fileSize, maxSize);
        }

        private UploadSizeValidationResult CheckUploadAllowed(System.Func<ZentaNor.Rest.Contracts.Models.V2.RepositoryInformation> getRepositoryFunc, long fileSize, long? maxSize)
        {
            // The hard limit comes first. With no maxSize the cap is 50 GiB (53,687,091,200
            // bytes), and anything above it is TooBig whatever the repository allows.
            if (fileSize > (maxSize ?? 50L * 1024L * 1024L * 1024L))
            {
                return UploadSizeValidationResult.TooBig;
            }
            else if (fileSize >= documentUploaderConfiguration.MultipartUploadMinDocSize)
            {
                var repository = getRepositoryFunc.Invoke();
                // A null repository makes this comparison false instead of throwing, so the
                // repository is treated like one without AllowLargeFiles.
                if (repository?.Options.HasFlag(RepositoryOptions.AllowLargeFiles) == true)
                {
                    return UploadSizeValidationResult.MultipartUpload;
                }
            }

            // Without multipart, the limit is 2 GiB (2,147,483,648 bytes). A 3 GiB file is TooBig
            // in a repository lacking AllowLargeFiles, but MultipartUpload when the flag is set
            // and the threshold is at most 3 GiB.
            return fileSize >= 2L * 1024L * 1024L * 1024L
                ? UploadSizeValidationResult.TooBig
                : UploadSizeValidationResult.V1Upload;
        }

        private OperationResult<MembershipModel> GetMembership()
        {
            var select = new List<OptionalAttributes> { OptionalAttributes.IncludeRepositoryInformation, OptionalAttributes.IncludeCabinetInformation };
            var membership = new List<Membership> { Membership.IncludeRepositoryInformation, Membership.IncludeCabinetInformation };

            return restApiMethodResultCache.Get(() => restApiFacade.V2.User.GetMembership(select, membership, default), MembershipLifeTime, null, false);
        }
    }
}

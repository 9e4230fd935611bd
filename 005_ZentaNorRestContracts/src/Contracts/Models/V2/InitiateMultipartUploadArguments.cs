/*
 * Arguments that start a multipart upload: total size, action, extension, version name and
 * description, created and modified details, options and a match string.
 */
using System;
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class InitiateMultipartUploadArguments
    {
        public long TotalSize { get; set; }
        public string Action { get; set; }
        public string Extension { get; set; }
        public string VersionDescription { get; set; }
        public string VersionName { get; set; }
        /// <summary>
        /// The dates are nullable, so either may be left unset.
        /// </summary>
        public DateTime? ModifiedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedByGuid { get; set; }
        public MultipartUploadOptions Options { get; set; }
        public string Match { get; set; }
    }
}

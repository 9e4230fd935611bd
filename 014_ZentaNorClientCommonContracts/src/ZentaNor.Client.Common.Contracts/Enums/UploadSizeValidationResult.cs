/*
 * Three outcomes, 0 to 2, each with an alias: UploadAllowed is V1Upload and
 * MultipartUploadRequired is MultipartUpload.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum UploadSizeValidationResult
    {
        V1Upload = 0,
        MultipartUpload = 1,
        TooBig = 2,
        MultipartUploadRequired = MultipartUpload,
        OverallFileSizeAllowanceReached = TooBig,
        UploadAllowed = V1Upload
    }
}

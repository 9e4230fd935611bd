namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum UploadSizeValidationResult
    {
        V1Upload = 0,
        MultipartUpload = 1,
        TooBig = 2,
        MultipartUploadRequired = 3,
        OverallFileSizeAllowanceReached = 4,
        UploadAllowed = 5
    }
}

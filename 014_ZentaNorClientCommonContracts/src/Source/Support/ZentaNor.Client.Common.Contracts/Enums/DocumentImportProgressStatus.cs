namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum DocumentImportProgressStatus
    {
        Uploading,
        SuccessfullyFinished,
        Failed,
        Cancelled,
        MultipartUploadFinalizing
    }
}

namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum UploadFailureReason
    {
        Default,
        FileTooBig,
        ZeroBytesFile,
        Other,
        TooBigFileInEmailClient,
        UploadingIsBlockedByRepository
    }
}

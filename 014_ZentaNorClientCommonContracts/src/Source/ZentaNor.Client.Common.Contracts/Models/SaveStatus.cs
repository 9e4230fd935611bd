namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum SaveStatus
    {
        None,
        Uploaded,
        Failed,
        Queued,
        Uploading,
        FinalizingMultipartUpload,
        Started,
        EchoComplete,
        NotStarted,
        WaitingForConnections,
        NotSaved,
        Recovered
    }
}

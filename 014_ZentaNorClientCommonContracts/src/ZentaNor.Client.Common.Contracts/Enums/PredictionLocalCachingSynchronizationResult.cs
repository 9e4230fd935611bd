namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum PredictionLocalCachingSynchronizationResult
    {
        None,
        Successful,
        Error,
        SynchronizationFailed,
        SynchronizationSucceeded
    }
}

namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum EchoingState
    {
        Stopped,
        Starting,
        Started,
        Stopping,
        Echoed,
        Initialized,
        NotInitialized,
        StartingInProgress,
        StopingInProgress
    }
}

/*
 * Tracks a saving process from None through in-progress to success, ready or still busy.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum SavingProcessState
    {
        None,
        InProgress,
        CloseOnComplete,
        Success,
        Ready,
        StillBusy          
    }
}

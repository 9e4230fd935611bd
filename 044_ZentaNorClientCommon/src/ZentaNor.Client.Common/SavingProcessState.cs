/*
 * Saving process states with fixed values 0 to 2; None is the default.
 */
namespace ZentaNor.Client.Common.Models
{
    public enum SavingProcessState
    {
        None = 0,
        InProgress = 1,
        CloseOnComplete = 2
    }
}

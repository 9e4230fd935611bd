/*
 * Distinguishes a skipped push action from an executed one in logging.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Models
{
    public enum LogEventType
    {
        PushActionHasBeenSkipped,
        PushActionHasBeenExecuted
    }
}

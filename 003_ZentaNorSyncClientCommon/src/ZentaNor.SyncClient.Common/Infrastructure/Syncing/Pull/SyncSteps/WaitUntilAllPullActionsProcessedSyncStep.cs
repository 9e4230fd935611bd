/*
 * Blocks the step sequence until the pull processor's WaitForCompletion returns, passing the run's
 * token, and then always returns true.
 */
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps
{
    public class WaitUntilAllPullActionsProcessedSyncStep : IPullSyncStep
    {
        public bool Execute(string userId, IPullProcessor pullProcessor, CancellationToken token)
        {
            pullProcessor.WaitForCompletion(token);
            return true;
        }
    }
}

/*
 * Closes adding on the pull processor, so held-back deletions get queued, then blocks until its
 * work finishes or the token is cancelled, always returning true.
 */
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps
{
    public class GettingSyncChangesCompletedSyncStep : IPullSyncStep
    {
        public bool Execute(string userId, IPullProcessor pullProcessor, CancellationToken token)
        {
            pullProcessor.CompleteAdding();
            pullProcessor.WaitForCompletion(token);

            return true;
        }
    }
}

/*
 * Runs one step of pull synchronization for a user through the given pull processor and returns a
 * bool.
 */
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps
{
    public interface IPullSyncStep
    {
        bool Execute(string userId, IPullProcessor pullProcessor, CancellationToken token);
    }
}

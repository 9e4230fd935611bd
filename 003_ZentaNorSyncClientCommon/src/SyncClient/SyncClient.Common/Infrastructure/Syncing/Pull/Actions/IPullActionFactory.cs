/*
 * Declares the factory that turns a pulled ChangeCommand into a runnable PullActionBase, passing
 * along the provider of per-container lock objects.
 */
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersLocks;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public interface IPullActionFactory
    {
        PullActionBase CreatePullAction(ChangeCommand pullChangeCommand, IContainerLockProvider containerLockProvider);
    }
}

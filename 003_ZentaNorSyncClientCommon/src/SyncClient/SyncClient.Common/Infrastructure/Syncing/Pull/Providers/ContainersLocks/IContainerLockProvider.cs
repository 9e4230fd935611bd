/*
 * Maps a container identifier to an object that callers lock on.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersLocks
{
    public interface IContainerLockProvider
    {
        object GetContainerLock(string containerId);
    }
}

/*
 * Hands out one lock object per container id. The object is created on the first request and the
 * same instance is returned afterwards, so callers can serialize work per container.
 */
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersLocks
{
    public class ContainerLockProvider : IContainerLockProvider
    {
        private readonly Dictionary<string, object> containersLocks;
        private readonly object containersLocksManageLock;

        public ContainerLockProvider()
        {
            containersLocks = new Dictionary<string, object>();
            containersLocksManageLock = new object();
        }

        public object GetContainerLock(string containerId)
        {
            // A separate lock guards the dictionary, so concurrent first requests for an id get
            // the same object. Entries are never removed, and a null id throws from the dictionary
            // lookup.
            lock (containersLocksManageLock)
            {
                if (!containersLocks.ContainsKey(containerId))
                {
                    containersLocks[containerId] = new object();
                }

                return containersLocks[containerId];
            }
        }
    }
}

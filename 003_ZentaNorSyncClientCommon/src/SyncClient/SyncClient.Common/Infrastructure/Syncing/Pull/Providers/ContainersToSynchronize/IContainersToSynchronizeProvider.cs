/*
 * Supplies the ContainerToSynchronize entries that pull synchronization works through, as an
 * enumerable.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersToSynchronize
{
    public interface IContainersToSynchronizeProvider
    {
        IEnumerable<ContainerToSynchronize> GetContainersToSynchronize();
    }
}

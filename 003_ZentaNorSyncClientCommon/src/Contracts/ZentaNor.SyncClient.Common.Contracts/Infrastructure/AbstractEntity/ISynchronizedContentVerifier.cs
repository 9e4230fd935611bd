/*
 * Declares verification steps that each return change commands: a container's synchronized
 * documents checked against the commands already received, synchronized containers, and repository
 * statuses. CheckIfRepositoriesStatusesShouldBeVerified decides from the received commands whether
 * the last step is needed.
 */
using System.Collections.Generic;
using System.Threading;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ISynchronizedContentVerifier
    {
        IEnumerable<ChangeCommand> VerifyContainerSynchronizedDocuments(string containerId, string userId,
            IEnumerable<ChangeCommand> receivedContainerChangeCommands, INdSyncStorage ndSyncStorage,
            CancellationToken cancellationToken);
        IEnumerable<ChangeCommand> VerifySynchronizedContainers(string userId, INdSyncStorage ndSyncStorage);
        IEnumerable<ChangeCommand> VerifyRepositoriesStatuses();
        bool CheckIfRepositoriesStatusesShouldBeVerified(IEnumerable<ChangeCommand> receivedChangeCommands);
    }
}

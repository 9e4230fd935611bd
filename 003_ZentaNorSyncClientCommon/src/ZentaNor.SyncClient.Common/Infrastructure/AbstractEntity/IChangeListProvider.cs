/*
 * Declares where change commands come from: a synchronized container, with a separate confirm call
 * for the same ContainerToSynchronize, one container or all containers for a user, and a single
 * document. Each getter returns an OperationResult that wraps a list of ChangeCommand.
 */
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IChangeListProvider
    {
        OperationResult<List<ChangeCommand>> GetChangeListForContainer(ContainerToSynchronize syncedContainer);

        void ConfirmChangeListForContainer(ContainerToSynchronize syncedContainer);

        OperationResult<List<ChangeCommand>> GetContainerChanges(string containerId, string userId);

        OperationResult<List<ChangeCommand>> GetContainersChanges(string userId);

        OperationResult<List<ChangeCommand>> GetDocumentChanges(SyncItem documentSyncItem);
    }
}

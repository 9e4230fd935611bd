/*
 * Declares two change-list queries, for one container or for all containers, both keyed by the
 * current user id and returning an OperationResult with a list of ChangeCommand.
 * IChangeListProvider declares the same two signatures.
 */
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Common.DAL.Models;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface INdContainerTreeManager
    {
        OperationResult<List<ChangeCommand>> GetContainerChanges(string containerId, string currentUserId);

        OperationResult<List<ChangeCommand>> GetContainersChanges(string currentUserId);
    }
}

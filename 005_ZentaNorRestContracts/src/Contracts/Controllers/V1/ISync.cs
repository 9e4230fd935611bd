using NdContainerStatus = ZentaNor.Rest.Client.DTO.NdContainerStatus;
using NdContainerTreeItem = ZentaNor.Rest.Client.DTO.NdContainerTreeItem;
using NdRepositoryStatus = ZentaNor.Rest.Client.DTO.NdRepositoryStatus;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Rest.Contracts.Controllers.V1
{
    /// <summary>
    /// Replica registration and change tracking for synchronising clients in V1. GetReplica,
    /// GetTopSynchronizedContainers, AddContainerToSynchronization and
    /// RemoveContainerFromSynchronization take no replica id. The tree, state, change-list, status
    /// and confirm calls take it explicitly, so a caller must keep the replica id it registered and
    /// pass it to each of them. RegisterReplica and UpdateReplica take the same four strings; per
    /// its summary, UpdateReplica returns OK with empty content when the record was updated.
    /// AddDocumentsToSynchronization and RemoveDocumentsFromSynchronization take document ids as
    /// one string, described as limited to 1024 characters, rather than as an array. Batches longer
    /// than that have to be split across calls. In GetChangeList the cancellation token comes
    /// before useLongName, so requesting long names needs a token argument or a named parameter.
    /// GetChangeList is the only call in this interface that accepts a cancellation token.
    /// ConfirmChangeList returns no content.
    /// </summary>
    public interface ISync
    {
        /// <summary>
        /// replica information
        /// </summary>
        OperationResult<NdReplica> GetReplica();
        /// <summary>
        /// Stores the new replica on the server associated with the current user.
        /// </summary>
        /// <param name="replicaId">identifier of replica that will be stored in IRequestContext</param>
        /// <param name="deviceName">name of device</param>
        /// <param name="version">current version of sync software</param>
        /// <param name="deviceType">an string that identifies the type of device</param>
        /// <returns>operation result</returns>
        OperationResult RegisterReplica(string replicaId, string deviceName, string version, string deviceType);
        /// <summary>
        /// Updates the the server with new replica info.
        /// Returns OK with an empty content if the record was updated.
        /// </summary>
        /// <param name="replicaId">identifier of replica</param>
        /// <param name="deviceName">name of device</param>
        /// <param name="version">current version of of sync software</param>
        /// <param name="deviceType">an string that identifies the type of device</param>
        /// <returns>operation result</returns>
        
        OperationResult UpdateReplica(string replicaId, string deviceName, string version, string deviceType);

        /// <summary>
        /// Gets containers that added to synchronization.
        /// </summary>
        /// <returns>Operation result with array of container ids</returns>
        OperationResult<string[]> GetTopSynchronizedContainers();
        /// <summary>
        /// Gets sub-containers that added to synchronization
        /// </summary>
        /// <param name="replicaId">Replica id</param>
        /// <param name="useLongName">use the LongName attribute names or not</param>
        /// <returns>Array with Container tree items</returns>
        OperationResult<NdContainerTreeItem[]> GetSynchronizedContainersTrees(string replicaId, bool useLongName = false);
        /// <summary>
        /// Gets sub-containers that added to synchronization
        /// </summary>
        /// <param name="replicaId">Replica id</param>
        /// <param name="containerId">container id</param>
        /// <param name="useLongName">use long name attributes names or not</param>
        /// <returns>NdContainerTreeItem</returns>
        OperationResult<NdContainerTreeItem> GetContainerTree(string replicaId, string containerId, bool useLongName = false);
        /// <summary>
        /// Client stores locally who should confirm the change tree of the last changed operation on the server across all the container ids related to it.
        /// </summary>
        /// <param name="replicaId">replica id</param>
        /// <returns>array of NdContainerStatus</returns>
        OperationResult<NdContainerStatus[]> ConfirmContainerTree(string replicaId);
        /// <summary>
        /// Gets the last updated change tree for the container id and the sub containers (recursively).
        /// </summary>
        /// <param name="replicaId">replica id</param>
        /// <param name="containerId">container id</param>
        /// <returns>NdSyncedContainerState</returns>
        OperationResult<NdSyncedContainerState> GetSynchronizedContainerState(string replicaId, string containerId);
        /// <summary>
        /// Gets change commands from the server for the specified container
        /// </summary>
        /// <param name="replicaId">replica id</param>
        /// <param name="containerId">container id</param>
        /// <param name="serverAddCount">number of records returned from server</param>
        /// <param name="extensionsToFilter">extensions to filter out on the server</param>
        /// <param name="useLongName">use long name attributes names</param>
        /// <returns>array of NdChangeCommand</returns>
        OperationResult<NdChangeCommand[]> GetChangeList(string replicaId, string containerId, int serverAddCount, string extensionsToFilter, System.Threading.CancellationToken token = default, bool useLongName = false);
        /// <summary>
        /// Gets repositories version
        /// </summary>
        /// <param name="replicaId">replica id</param>
        /// <returns>array of NdRepositoryStatus</returns>
        OperationResult<NdRepositoryStatus[]> GetRepositoriesStatus(string replicaId);
        /// <summary>
        /// adds container to the synchronization.
        /// </summary>
        /// <param name="containerID">id of container to add</param>
        OperationResult AddContainerToSynchronization(string containerID);
        /// <summary>
        /// Removes container from synchronization.
        /// </summary>
        /// <param name="containerID">id of container to remove</param>
        OperationResult RemoveContainerFromSynchronization(string containerID);
        /// <summary>
        /// Adds documents to synchronization list
        /// </summary>
        /// <param name="replicaId">replica id from <see cref="IRequestContext"/></param>
        /// <param name="containerId">container id</param>
        /// <param name="documentsIds">document ids for operation in string with 1024 length</param>
        /// <returns>AlterSyncListResult</returns>
        OperationResult<AlterSyncListResult> AddDocumentsToSynchronization(string replicaId, string containerId, string documentsIds);
        /// <summary>
        /// Removes documents from synchronization list
        /// </summary>
        /// <param name="replicaId">replica id from <see cref="IRequestContext"/></param>
        /// <param name="containerId">container id</param>
        /// <param name="documentsIds">document ids for operation in string with 1024 length</param>
        /// <returns>AlterSyncListResult</returns>
        OperationResult<AlterSyncListResult> RemoveDocumentsFromSynchronization(string replicaId, string containerId, string documentsIds);
        /// <summary>
        /// Confirms containers for diffirent repositories
        /// </summary>
        /// <param name="replicaId">replica id</param>
        /// <param name="containerId">container id</param>
        /// <returns>empty response </returns>
        OperationResult ConfirmChangeList(string replicaId, string containerId);
    }
}

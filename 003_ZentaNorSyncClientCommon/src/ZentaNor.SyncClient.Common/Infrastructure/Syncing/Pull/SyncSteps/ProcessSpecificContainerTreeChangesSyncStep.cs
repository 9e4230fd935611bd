/*
 * Reuses the container-tree step, including its push-action waits, status verification, saving and
 * queuing, but requests the change tree of the one container set by Initialize. Its failure log
 * message includes that container id.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps
{
    using ZentaNor.Rest.Contracts.Models;
    using ZentaNor.SyncClient.Common.DAL.Models;
    using ZentaNor.SyncClient.Common.Helpers;
    using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
    using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
    using System.Collections.Generic;

    public class ProcessSpecificContainerTreeChangesSyncStep : ProcessContainersTreesChangesSyncStep
    {
        private string containerId;

        public ProcessSpecificContainerTreeChangesSyncStep(
            IChangeListProvider changeListProvider, IChangeCommandsManager changeCommandsManager,
            ISynchronizedContentVerifier synchronizedContentVerifier, IActionLogger actionLogger,
            IPushActionsManager pushActionsManager)
            : base(
                changeListProvider, changeCommandsManager, synchronizedContentVerifier, actionLogger,
                pushActionsManager)
        {
        }


        /// <summary>
        /// Must be called before Execute. Otherwise the request and the log message use a null
        /// container id.
        /// </summary>
        public ProcessSpecificContainerTreeChangesSyncStep Initialize(string topLevelContainerId)
        {
            containerId = topLevelContainerId;
            return this;
        }

        /// <summary>
        /// Only the request changes; the base class still verifies statuses, saves and queues the
        /// result.
        /// </summary>
        protected override OperationResult<List<ChangeCommand>> GetContainersChangeCommands(string userId) =>
            ChangeListProvider.GetContainerChanges(containerId, userId);

        protected override void LogFailedRequest() =>
            ActionLogger.Log(string.Format(ActionTextHelper.FailedToGetContainerTreeMessageFormat, containerId));
    }
}

/*
 * Fetches container tree change commands for a user, optionally adds repository status
 * corrections, then persists the commands and queues them on the pull processor. Before the
 * request it waits until the push actions manager reports no pending folder push action. The fetch
 * and the failure logging are virtual, so a subclass can narrow the request to one container while
 * reusing the rest of the flow.
 */
using System.Collections.Generic;
using System.Threading;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps
{
    public class ProcessContainersTreesChangesSyncStep : IPullSyncStep
    {
        private readonly IChangeCommandsManager changeCommandsManager;
        private readonly ISynchronizedContentVerifier synchronizedContentVerifier;
        private IPushActionsManager pushActionsManager;

        public ProcessContainersTreesChangesSyncStep(IChangeListProvider changeListProvider, IChangeCommandsManager changeCommandsManager,
            ISynchronizedContentVerifier synchronizedContentVerifier, IActionLogger actionLogger,
             IPushActionsManager pushActionsManager)
        {
            this.changeCommandsManager = changeCommandsManager;
            this.synchronizedContentVerifier = synchronizedContentVerifier;
            this.pushActionsManager = pushActionsManager;
            ChangeListProvider = changeListProvider;
            ActionLogger = actionLogger;
        }

        /// <summary>
        /// This is protected so subclasses can issue their own change-list request.
        /// </summary>
        protected IChangeListProvider ChangeListProvider { get; private set; }

        protected IActionLogger ActionLogger { get; private set; }

        public bool Execute(string userId, IPullProcessor pullProcessor, CancellationToken token)
        {
            // The step pauses 3 seconds, polls every 3 seconds while a folder push action is
            // pending, then pauses 3 seconds more. That is at least 6 seconds in total, and the
            // cancellation token is not checked during any of it.
            Thread.Sleep(3000);
            while (pushActionsManager.CheckIfContainsFolderPushAction())
            {
                Thread.Sleep(3000);
            }
            Thread.Sleep(3000);
            OperationResult<List<ChangeCommand>> getContainersChangeCommandsResult = GetContainersChangeCommands(userId);

            // On a failed request the step logs, returns false, and nothing is saved or queued.
            if (!getContainersChangeCommandsResult.IsSuccessful)
            {
                LogFailedRequest();
                return false;
            }

            // The outcome of this chain is not inspected. Once the initial request has succeeded,
            // Execute returns true.
            getContainersChangeCommandsResult
                .ContinueWith(CheckRepositoriesStatusesIfNeeded)
                .ContinueWith(
                    containersChanges => ProcessContainersChanges(containersChanges, pullProcessor));

            return true;
        }

        protected virtual OperationResult<List<ChangeCommand>> GetContainersChangeCommands(string userId) =>
            ChangeListProvider.GetContainersChanges(userId);

        protected virtual void LogFailedRequest() =>
            ActionLogger.Log(ActionTextHelper.FailedToGetSynchronizedContainersTreesMessage);

        /// <summary>
        /// The commands are saved through the change commands manager first and then queued. The
        /// same list, including any commands the verifier appended, goes to both.
        /// </summary>
        private void ProcessContainersChanges(List<ChangeCommand> containersChangeCommands,
            IPullProcessor pullProcessor)
        {
            changeCommandsManager.SaveChangeCommands(containersChangeCommands);
            pullProcessor.Add(containersChangeCommands);
        }

        private OperationResult<List<ChangeCommand>> CheckRepositoriesStatusesIfNeeded(List<ChangeCommand> changeCommands)
        {
            // Verification runs only when the verifier judges it necessary for these commands. Its
            // results are appended to the caller's list in place, so the saved and queued list
            // grows by those commands.
            if(synchronizedContentVerifier.CheckIfRepositoriesStatusesShouldBeVerified(changeCommands))
            {
                IEnumerable<ChangeCommand> repositoriesThatStatusDidNotMatch = synchronizedContentVerifier.VerifyRepositoriesStatuses();
                changeCommands.AddRange(repositoriesThatStatusDidNotMatch);
            }

            // This always succeeds, so the next continuation in Execute always receives the list.
            return OperationResult.Successful(changeCommands);
        }
    }
}

/*
 * Queues whatever change commands the change commands manager returns for the user and always
 * reports success, whether or not any commands were returned.
 */
using System.Threading;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps
{
    public class ProcessSavedChangesSyncStep : IPullSyncStep
    {
        private readonly IChangeCommandsManager changeCommandsManager;

        public ProcessSavedChangesSyncStep(IChangeCommandsManager changeCommandsManager) =>
            this.changeCommandsManager = changeCommandsManager;

        public bool Execute(string userId, IPullProcessor pullProcessor, CancellationToken token)
        {
            pullProcessor.Add(changeCommandsManager.GetChangeCommandsToExecute(userId));
            return true;
        }
    }
}

/*
 * Reads the user's pending sync container operations and queues each one as a container change
 * command. An added operation becomes "ADD TO SYNC" and a removed one becomes "REMOVE FROM SYNC".
 * The path's first segment is dropped before the name and parent path are taken. Execute always
 * reports success.
 */
using System.Linq;
using System.Threading;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps
{
    public class ProcessSyncListChangesSyncStep : IPullSyncStep
    {
        private readonly ISyncContainerOperationsAdapter syncContainerOperationsAdapter;

        public ProcessSyncListChangesSyncStep(ISyncContainerOperationsAdapter syncContainerOperationsAdapter) =>
            this.syncContainerOperationsAdapter = syncContainerOperationsAdapter;

        public bool Execute(string userId, IPullProcessor pullProcessor, CancellationToken token)
        {
            pullProcessor.Add(syncContainerOperationsAdapter
                .GetUserSyncContainerOperations(userId)
                .Select(ToChangeCommand));

            return true;
        }

        private ChangeCommand ToChangeCommand(SyncContainerOperation syncContainerOperation)
        {
            var containerPath = syncContainerOperation.ContainerPath;
            // For example, "Root\Projects\Alpha" with a backslash separator gives index 4, then 5,
            // so the trimmed path is "Projects\Alpha", the name is "Alpha" and the path is
            // "Projects". With no separator, IndexOf returns -1, which becomes 0, and the whole
            // path is kept.
            var pathBeginIndex = containerPath.IndexOf(System.IO.Path.DirectorySeparatorChar) + 1;
            var pathWithoutInboxTray = containerPath.Substring(pathBeginIndex);
            var containerName = System.IO.Path.GetFileName(pathWithoutInboxTray);

            return new ChangeCommand
            {
                Command = syncContainerOperation.AddToSynchronization ? "ADD TO SYNC" : "REMOVE FROM SYNC",
                UserId = syncContainerOperation.UserId,
                ItemId = syncContainerOperation.Id,
                IsContainer = true,
                Name = containerName,
                Path = System.IO.Path.GetDirectoryName(pathWithoutInboxTray),
                IsItemSynchronized = syncContainerOperation.AddToSynchronization
            };
        }
    }
}

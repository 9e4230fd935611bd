/*
 * Renames a collaboration space on the server by sending the container's envelope id and the new
 * name. Logging, the local updates and the failure handling come from the base rename strategy.
 */
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies
{
    public class RenameCollaborationSpaceOnWebPushActionStrategy : RenameContainerOnWebPushActionBaseStrategy<ListViewResponse>
    {
        private readonly INdSyncClient ndSyncClient;

        public RenameCollaborationSpaceOnWebPushActionStrategy(INdSyncClient ndSyncClient, ISyncItemRestorer syncItemRestorer, INotificationProvider notificationProvider, IActionLogger actionLogger)
            : base(ndSyncClient, syncItemRestorer, notificationProvider, actionLogger)
        {
            this.ndSyncClient = ndSyncClient;
        }

        /// <summary>
        /// Sends NewContainerName, the local name, rather than NdNewContainerName, which the base
        /// replaces with a substitute when the name is too long.
        /// </summary>
        public override OperationResult<ListViewResponse> ExecuteContainerPushActionOnWeb(CancellationToken token = default(CancellationToken))
        {
            return ndSyncClient.CallRestSafely(client =>
                client.UpdateContainerInfo(ContainerSyncItem.EnvelopeId, NewContainerName));
        }
    }
}

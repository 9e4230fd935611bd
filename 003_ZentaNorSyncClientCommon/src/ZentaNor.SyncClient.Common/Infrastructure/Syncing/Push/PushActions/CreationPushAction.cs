/*
 * Runs the push of a newly created item and keeps the sync record produced by the creation
 * strategy. After the strategy runs, the created item is read from either of two upload-result
 * variants of CreateNewItemOnWebPushActionStrategy. ItemSyncInfo then exposes it whenever the
 * wrapped action has none.
 */
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions
{
    public class CreationPushAction : PushAction
    {
        private SyncItem createdItemSyncInfo;


        public CreationPushAction(ICircuitBreakerManager circuitBreakerManager, IActionLogger actionLogger)
            : base(circuitBreakerManager, actionLogger)
        {
        }

        /// <summary>
        /// The wrapped action's record wins; the captured one fills in only when that is null.
        /// </summary>
        public override SyncItem ItemSyncInfo => PushAction.ItemSyncInfo ?? createdItemSyncInfo;


        protected override void ProcessPushActionResult(PushActionResult pushActionResult, IPushActionStrategy pushActionStrategy, INdSyncStorage ndSyncStorage)
        {
            // If the strategy is neither generic variant, both casts yield null and the field
            // becomes null. It is set before the base call, so ItemSyncInfo already returns the
            // created item when this is handed to the circuit-breaker manager.
            createdItemSyncInfo = (pushActionStrategy as CreateNewItemOnWebPushActionStrategy<DocumentUploadResult<NdDocumentInformation>>)?.CreatedSyncItem
                                  ?? (pushActionStrategy as CreateNewItemOnWebPushActionStrategy<OperationResult<NdDocumentInformation>>)?.CreatedSyncItem;

            base.ProcessPushActionResult(pushActionResult, pushActionStrategy, ndSyncStorage);
        }
    }
}

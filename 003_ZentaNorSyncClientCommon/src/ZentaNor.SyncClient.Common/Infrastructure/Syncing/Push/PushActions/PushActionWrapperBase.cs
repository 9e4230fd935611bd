/*
 * Decorator base: it holds an inner push action and forwards item properties and strategy
 * resolution to it. Execute is inherited, so it runs the inner action's strategy. The wrapper's
 * own ActionInfo is never set by this Initialize. IsCircuitBreakerPushAction is not forwarded and
 * stays false unless a subclass overrides it.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions
{
    public abstract class PushActionWrapperBase : PushActionBase
    {
        protected PushActionBase PushAction { get; private set; }

        public override PushActionType Type => this.PushAction.Type;

        public override string ItemRelativePath => this.PushAction.ItemRelativePath;

        public override string ItemOldRelativePath => this.PushAction.ItemOldRelativePath;

        public override string ItemPreviousName => this.PushAction.ItemPreviousName;

        public override SyncItem ItemSyncInfo => this.PushAction.ItemSyncInfo;

        public override NdContainer ItemNdContainer => this.PushAction.ItemNdContainer;

        public override string ParentContainerEnvelopeId => this.PushAction.ParentContainerEnvelopeId;

        public override string UserId => this.PushAction.UserId;

        public override bool IsItemFile => this.PushAction.IsItemFile;

        public override bool IsMultiThreadingAllowed => this.PushAction.IsMultiThreadingAllowed;

        public override bool IsApproved => this.PushAction.IsApproved;

        /// <summary>
        /// Overloads the base Initialize and sets only the inner action; it returns this so the
        /// factory can return the wrapper directly.
        /// </summary>
        public PushActionWrapperBase Initialize(PushActionBase pushAction)
        {
            this.PushAction = pushAction;

            return this;
        }

        public override IPushActionStrategy GetPushActionStrategy(INdSyncStorage ndSyncStorage)
        {
            return this.PushAction.GetPushActionStrategy(ndSyncStorage);
        }
    }
}

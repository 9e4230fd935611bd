/*
 * Executes a wrapped push action through the strategy it resolves, with circuit-breaker checks in
 * between. Execute first asks ShouldBeExecuted for a strategy, and skips with a logged reason when
 * that strategy is empty. Under a lock shared by every instance, the circuit-breaker manager
 * records the activity and may veto the run. Then the strategy executes and
 * ProcessPushActionResult passes its outcome back to the manager. Subclasses change behaviour by
 * overriding ShouldBeExecuted and ProcessPushActionResult.
 */
using System.Threading;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions
{
    public class PushAction : PushActionWrapperBase
    {
        private readonly ICircuitBreakerManager circuitBreakerManager;
        private readonly IActionLogger actionLogger;


        public PushAction(ICircuitBreakerManager circuitBreakerManager, IActionLogger actionLogger)
        {
            this.circuitBreakerManager = circuitBreakerManager;
            this.actionLogger = actionLogger;
        }

        /// <summary>
        /// Static, so all push actions, subclasses included, serialize their ManageActivity and
        /// CheckIfShouldBeExecuted calls through this one object.
        /// </summary>
        private static readonly object lockObject = new object();

        public override PushActionResult Execute(INdSyncStorage ndSyncStorage, CancellationToken token = default(CancellationToken))
        {
            if (!ShouldBeExecuted(ndSyncStorage, out IPushActionStrategy pushActionStrategy))
            {
                // A non-empty strategy or one without a reason is logged as
                // PushActionSkipReason.None.
                PushActionSkipReason skipReason = (pushActionStrategy as EmptyPushActionStrategy)?.SkipReason ?? PushActionSkipReason.None;
                actionLogger.Log(ActionTextHelper.PushActionSkippedMessage, this, skipReason, "EmptyPushActionStrategy");
                // Skips report a result built with true, the same as circuit-breaker vetoes below,
                // so callers cannot tell a skip from a veto by this value.
                return new PushActionResult(true);
            }

            lock (lockObject)
            {
                // Recording the activity and checking it happen inside one lock, so no other
                // action's activity update can land between the two calls.
                circuitBreakerManager.ManageActivity(this, ndSyncStorage);

                if (!circuitBreakerManager.CheckIfShouldBeExecuted(this))
                {
                    return new PushActionResult(true);
                }
            }

            actionLogger.Log(ActionTextHelper.PushActionResolvedStrategyMessage, this, PushActionSkipReason.None, pushActionStrategy.GetType().Name);

            PushActionResult pushActionResult = pushActionStrategy.Execute(token);

            ProcessPushActionResult(pushActionResult, pushActionStrategy, ndSyncStorage);

            return pushActionResult;
        }

        protected virtual void ProcessPushActionResult(PushActionResult pushActionResult, IPushActionStrategy pushActionStrategy, INdSyncStorage ndSyncStorage)
        {
            circuitBreakerManager.ProcessPushActionResult(this, pushActionResult, ndSyncStorage);
        }

        /// <summary>
        /// Returns false exactly when GetPushActionStrategy yields an EmptyPushActionStrategy; the
        /// strategy is passed out either way so Execute can read its skip reason.
        /// </summary>
        protected virtual bool ShouldBeExecuted(INdSyncStorage ndSyncStorage, out IPushActionStrategy pushActionStrategy)
        {
            pushActionStrategy = GetPushActionStrategy(ndSyncStorage);
            return !(pushActionStrategy is EmptyPushActionStrategy);
        }
    }
}

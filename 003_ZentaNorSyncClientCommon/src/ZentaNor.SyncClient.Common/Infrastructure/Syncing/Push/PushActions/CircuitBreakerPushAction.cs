/*
 * Decides whether a push action should still run while a circuit breaker is involved, and with
 * which strategy. ShouldBeExecuted first asks the base class for the normal strategy, then
 * replaces it with an empty strategy. When nothing is tracked for the item, it looks up a
 * circuit-breaker activity by path and runs only against a matching creation activity. Otherwise
 * it returns true, resolving a rename strategy for rename actions. The activity found here is
 * cached in a field and later feeds ParentContainerEnvelopeId.
 */
using System.IO;
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.CircuitBreakerActivity;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions
{
    public class CircuitBreakerPushAction : PushAction
    {
        private readonly ICircuitBreakerActivitiesAdapter circuitBreakerActivitiesAdapter;
        private readonly IPathHelper pathHelper;
        private readonly IUnityContainer unityContainer;
        private readonly IActionLogger actionLogger;
        /// <summary>
        /// Set only by the untracked-item branch of ShouldBeExecuted; stays null until then.
        /// </summary>
        private CircuitBreakerActivity pushActionCircuitBreakerActivity;




        public CircuitBreakerPushAction(ICircuitBreakerManager circuitBreakerManager, ICircuitBreakerActivitiesAdapter circuitBreakerActivitiesAdapter, IPathHelper pathHelper, IUnityContainer unityContainer, IActionLogger actionLogger)
            : base(circuitBreakerManager, actionLogger)
        {
            this.circuitBreakerActivitiesAdapter = circuitBreakerActivitiesAdapter;
            this.pathHelper = pathHelper;
            this.unityContainer = unityContainer;
            this.actionLogger = actionLogger;
        }



        public override bool IsCircuitBreakerPushAction => true;

        /// <summary>
        /// The activity's ParentContainerId is a fallback only after ShouldBeExecuted has cached an
        /// activity; before that, a null base value gives null.
        /// </summary>
        public override string ParentContainerEnvelopeId => base.ParentContainerEnvelopeId  ?? pushActionCircuitBreakerActivity?.ParentContainerId;

        protected override bool ShouldBeExecuted(INdSyncStorage ndSyncStorage, out IPushActionStrategy pushActionStrategy)
        {
            // The base call runs GetPushActionStrategy, which may fill ItemSyncInfo or
            // ItemNdContainer that the branch below tests, so it must come first even though its
            // strategy is discarded.
            bool result = base.ShouldBeExecuted(ndSyncStorage, out pushActionStrategy);

            pushActionStrategy = new EmptyPushActionStrategy(PushActionSkipReason.None);

            // Runs only when the normal path gave an empty strategy and the item is neither a
            // tracked sync item nor a tracked container.
            if (!result && ItemSyncInfo == null && ItemNdContainer == null)
            {
                pushActionCircuitBreakerActivity = GetPushActionCircuitBreakerActivity(ndSyncStorage);

                return CheckIfCreationCircuitBreakerActivity(pushActionCircuitBreakerActivity) && CheckIfShouldBeExecutedAgainstCreationCircuitBreakerActivity(pushActionCircuitBreakerActivity);
            }
            else
            {
                // Non-rename actions on this branch keep the empty strategy yet still return true,
                // so PushAction.Execute goes on to the circuit-breaker manager.
                if (Type == PushActionType.Rename)
                {
                    string itemNewName = Path.GetFileName(PushAction.ItemRelativePath);

                    if (PushAction.ItemSyncInfo != null)
                    {
                        actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Item sync info exists");
                        // The new name is the last segment of the wrapped action's relative path,
                        // for example "b.txt" from "Docs/b.txt".
                        pushActionStrategy = unityContainer.Resolve<RenameTrackedItemPushActionStrategy>().Initialize(PushAction.ItemSyncInfo, itemNewName, ndSyncStorage);
                    }
                    else if(PushAction.ItemNdContainer != null)
                    {
                        actionLogger.Log(ActionTextHelper.CauseForPushActionResolvedStrategyMessage, "Item Nd container info exists");
                        pushActionStrategy = unityContainer.Resolve<RenameTrackedNdContainerPushActionStrategy>().Initialize(PushAction.ItemNdContainer, itemNewName, ndSyncStorage);
                    }
                    
                }
            }

            // Default return.
            return true;
        }



        /// <summary>
        /// Empty on purpose in effect: PushAction.Execute still calls this, but
        /// circuitBreakerManager.ProcessPushActionResult is never reached for this type.
        /// </summary>
        protected override void ProcessPushActionResult(PushActionResult pushActionResult, IPushActionStrategy pushActionStrategy, INdSyncStorage ndSyncStorage)
        {
        }



        private CircuitBreakerActivity GetPushActionCircuitBreakerActivity(INdSyncStorage ndSyncStorage)
        {
            // For renames the activity was recorded under the item's earlier path, so that path is
            // rebuilt from ItemRelativePath and ItemPreviousName before the lookup.
            string itemLocalPath = Type == PushActionType.Rename ? pathHelper.GetRenamedItemPreviousPath(ItemRelativePath, ItemPreviousName) : ItemRelativePath;
            return circuitBreakerActivitiesAdapter.GetCircuitBreakerActivity(itemLocalPath, UserId, ndSyncStorage);
        }

        private bool CheckIfCreationCircuitBreakerActivity(CircuitBreakerActivity circuitBreakerActivity)
        {
            return circuitBreakerActivity != null && circuitBreakerActivity.IsCreated();
        }

        private bool CheckIfShouldBeExecutedAgainstCreationCircuitBreakerActivity(CircuitBreakerActivity circuitBreakerCreationActivity)
        {
            // An action whose Type is the enum default is never executed here.
            if (Type == default(PushActionType))
            {
                return false;
            }

            // A delete is skipped when the file-or-folder kind of the current path matches the
            // activity's kind; for example, IsFile true and a path judged as a file gives false.
            if (Type == PushActionType.Delete && CheckIfCircuitBreakerActivityItemExists(circuitBreakerCreationActivity))
            {
                return false;
            }

            return true;
        }

        private bool CheckIfCircuitBreakerActivityItemExists(CircuitBreakerActivity circuitBreakerActivity)
        {
            string localPath = pathHelper.GetFileSystemFullPath(ItemRelativePath);
            // Compares kinds rather than testing existence directly: true when IsPathToFile agrees
            // with the activity's IsFile.
            return pathHelper.IsPathToFile(localPath) == circuitBreakerActivity.IsFile;
        }
    }
}

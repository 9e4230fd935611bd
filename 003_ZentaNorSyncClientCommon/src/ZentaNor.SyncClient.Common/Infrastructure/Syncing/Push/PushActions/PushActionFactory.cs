/*
 * Builds the push action for a PushActionInfo. It resolves the concrete action type from the Unity
 * container, initializes it, and then, while the circuit breaker is enabled or triggered, wraps it
 * in a wrapper chosen by approval, breaker state and action type. With the breaker both disabled
 * and untriggered, the bare action is returned.
 */
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions
{
    public class PushActionFactory : IPushActionFactory
    {
        private readonly IUnityContainer unityContainer;

        private readonly ICircuitBreakerStateManager circuitBreakerStateManager;

        public PushActionFactory(IUnityContainer unityContainer, ICircuitBreakerStateManager circuitBreakerStateManager)
        {
            this.unityContainer = unityContainer;
            this.circuitBreakerStateManager = circuitBreakerStateManager;
        }

        public PushActionBase CreatePushAction(PushActionInfo pushActionInfo)
        {
            PushActionBase pushAction;
            // Eight action types are mapped here; any other value throws NotSupportedException.
            switch (pushActionInfo.ActionType)
            {
                case PushActionType.Create:
                    pushAction = this.unityContainer.Resolve<NewItemPushAction>();
                    break;

                case PushActionType.RetryCreate:
                    pushAction = this.unityContainer.Resolve<RetryUploadPushAction>();
                    break;

                case PushActionType.Update:
                    pushAction = this.unityContainer.Resolve<UpdateDocumentPushAction>();
                    break;

                case PushActionType.Rename:
                    pushAction = this.unityContainer.Resolve<RenameItemPushAction>();
                    break;

                case PushActionType.Delete:
                    pushAction = this.unityContainer.Resolve<DeleteItemPushAction>();
                    break;

                case PushActionType.DeletePermanently:
                    pushAction = this.unityContainer.Resolve<DeletePermanentlyPushAction>();
                    break;

                case PushActionType.Move:
                    pushAction = this.unityContainer.Resolve<MoveItemPushAction>();
                    break;

                case PushActionType.RenamePermanently:
                    pushAction = this.unityContainer.Resolve<RenamePermanentlyPushAction>();
                    break;

                default:
                    throw new NotSupportedException();
            }

            // Runs before wrapping, because the wrapper forwards every property to this inner
            // action.
            pushAction.Initialize(pushActionInfo);

            // Example: IsEnabled false and IsTriggered false returns the bare action; if either is
            // true, the action is wrapped.
            if (!this.circuitBreakerStateManager.IsEnabled && !this.circuitBreakerStateManager.IsTriggered)
            {
                return pushAction;
            }

            PushActionWrapperBase pushActionWrapper;
            // Approval is checked before the breaker state, so an approved action gets
            // ApprovedPushAction even while the breaker is triggered.
            if (pushActionInfo.IsApproved)
            {
                pushActionWrapper = this.unityContainer.Resolve<ApprovedPushAction>();
            }
            else if (this.circuitBreakerStateManager.IsTriggered)
            {
                pushActionWrapper = this.unityContainer.Resolve<CircuitBreakerPushAction>();
            }
            else
            {
                // Reached only when the breaker is enabled but not triggered; for example, a
                // Rename action gets the PushAction wrapper, and only Create gets
                // CreationPushAction.
                switch (pushAction.Type)
                {
                    case PushActionType.Create:
                        pushActionWrapper = this.unityContainer.Resolve<CreationPushAction>();
                        break;
                    default:
                        pushActionWrapper = this.unityContainer.Resolve<PushAction>();
                        break;
                }
            }

            return pushActionWrapper.Initialize(pushAction);
        }
    }
}

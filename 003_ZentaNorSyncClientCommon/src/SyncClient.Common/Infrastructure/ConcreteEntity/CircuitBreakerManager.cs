/*
 * Coordinates the circuit breaker during push syncing. It decides whether a push action may run,
 * records each action either as a suspicious activity or, once the breaker has tripped, as a
 * circuit-breaker activity, and forwards results and removals to the activity managers. The trip
 * state and the enabled flag come from the state manager, while the suspicious-activity manager
 * decides when thresholds are met. ManageActivity and the two removal handlers catch and log
 * exceptions, so failures in them do not reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class CircuitBreakerManager : ICircuitBreakerManager
    {
        private readonly ISuspiciousActivitiesManager suspiciousActivitiesManager;
        private readonly ICircuitBreakerActivitiesManager circuitBreakerActivitiesManager;
        private readonly ICircuitBreakerStateManager circuitBreakerStateManager;
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly IExceptionLogger exceptionLogger;

        public CircuitBreakerManager(ISuspiciousActivitiesManager suspiciousActivitiesManager,
            ICircuitBreakerActivitiesManager circuitBreakerActivitiesManager,
            ICircuitBreakerStateManager circuitBreakerStateManager,
            INdSyncStorageProvider ndSyncStorageProvider,
            IExceptionLogger exceptionLogger)
        {
            this.suspiciousActivitiesManager = suspiciousActivitiesManager;
            this.circuitBreakerActivitiesManager = circuitBreakerActivitiesManager;
            this.circuitBreakerStateManager = circuitBreakerStateManager;
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.exceptionLogger = exceptionLogger;
        }

        public void AnalyzePushActions(IEnumerable<PushActionInfo> pushActionInfos)
        {
            // Order matters: the suspicious-activity check runs only when the breaker is enabled
            // and not yet tripped.
            if (circuitBreakerStateManager.IsTriggered 
                || !circuitBreakerStateManager.IsEnabled
                || !suspiciousActivitiesManager.CheckIfCircuitBreakerShouldBeTriggered(pushActionInfos))
            {
                return;
            }

            // The user id is taken from the first action only. An empty sequence or a blank id
            // leaves the breaker untouched even though the threshold check passed.
            var userId = pushActionInfos.FirstOrDefault()?.UserId;
            if (String.IsNullOrWhiteSpace(userId))
            {
                return;
            }

            circuitBreakerStateManager.TriggerCircuitBreaker(userId);
        }

        public void ManageActivity(PushActionBase pushAction, INdSyncStorage ndSyncStorage)
        {
            // Null actions and RetryCreate actions are never recorded.
            if (pushAction == null || pushAction.Type == PushActionType.RetryCreate)
            {
                return;
            }

            try
            {
                // Once the breaker has tripped, every action is recorded as a circuit-breaker
                // activity and is no longer checked for suspicion.
                if (circuitBreakerStateManager.IsTriggered)
                {
                    circuitBreakerActivitiesManager.ManageCircuitBreakerActivity(pushAction, 
                        ndSyncStorage);
                }
                else if (suspiciousActivitiesManager.CheckIfSuspiciousActivity(pushAction))
                {
                    suspiciousActivitiesManager.ManageSuspiciousActivity(pushAction, 
                        ndSyncStorage, 
                        out var circuitBreakerHasBeenMet);

                    // The action that tripped the breaker is also recorded as a circuit-breaker
                    // activity, after the trigger, so it is tracked like the actions that follow
                    // it.
                    if (circuitBreakerHasBeenMet)
                    {
                        circuitBreakerStateManager.TriggerCircuitBreaker(pushAction.UserId);
                        circuitBreakerActivitiesManager.ManageCircuitBreakerActivity(pushAction, ndSyncStorage);
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures are logged and swallowed, so the caller continues without this
                // bookkeeping.
                exceptionLogger.Log(exception, true, false);
            }
        }

        public Boolean CheckIfShouldBeExecuted(PushActionBase pushAction)
        {
            // While the breaker is tripped, only actions marked as circuit-breaker actions run.
            // Otherwise any non-null action runs.
            return pushAction != null 
                && (!circuitBreakerStateManager.IsTriggered || pushAction.IsCircuitBreakerPushAction);
        }

        public void ProcessPushActionResult(PushActionBase pushAction, PushActionResult pushActionResult, INdSyncStorage ndSyncStorage)
        {
            // There is no try/catch here, so exceptions from the manager reach the caller.
            suspiciousActivitiesManager.ProcessPushActionResult(pushAction, pushActionResult, ndSyncStorage);
        }

        public void ProcessSyncedDocumentRemoval(SyncItem documentSyncItem, Boolean isDocumentDeletedOnWeb)
        {
            try
            {
                // Each removal opens its own storage, which is disposed when the using block ends.
                using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
                {
                    // Circuit-breaker activities are processed first. If that step throws, the
                    // suspicious-activity update is skipped and the exception is only logged.
                    circuitBreakerActivitiesManager.ProcessSyncedDocumentRemoval(documentSyncItem, ndSyncStorage);
                    suspiciousActivitiesManager.ProcessSyncedDocumentRemoval(documentSyncItem, isDocumentDeletedOnWeb, ndSyncStorage);
                }
            }
            catch (Exception exception)
            {
                exceptionLogger.Log(exception, true, false);
            }
        }

        public void ProcessNdContainerRemoval(NdContainer ndContainer)
        {
            try
            {
                using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
                {
                    // Only circuit-breaker activities are updated when a container is removed.
                    circuitBreakerActivitiesManager.ProcessNdContainerRemoval(ndContainer, ndSyncStorage);
                }
            }
            catch (Exception exception)
            {
                exceptionLogger.Log(exception, true, false);
            }
        }
    }
}

/*
 * Tracks whether the circuit breaker is triggered and whether it is enabled, pushes every change
 * of the triggered flag onto the shared event stream, and saves the triggered flag per user
 * through the persistence service. The enabled flag starts from the settings value, and the
 * settings value is applied again whenever a temporary disable ends. Login and logout messages
 * from the same stream drive the rest of the state: a login restores a saved trigger, and a logout
 * clears the trigger and cancels any pending re-enable. DisableCircuitBreakerFor arms a one-shot
 * timer, created on first use and disposed only if it exists.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    using System;
    using System.Reactive.Linq;
    using System.Threading;

    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Client.Common.Contracts.Models.Messages;
    using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
    using ZentaNor.Client.Common.Infrastructure;
    using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
    using ZentaNor.SyncClient.Common.Infrastructure.Messages;
    using ZentaNor.SyncClient.Common.Infrastructure.Models;

    using ObservableExtensions = ZentaNor.Client.Common.Infrastructure.ObservableExtensions;

    public class CircuitBreakerStateManager : ICircuitBreakerStateManager, IDisposable
    {
        private readonly ICircuitBreakerStatePersistence circuitBreakerStatePersistence;
        private readonly ICircuitBreakerSettings circuitBreakerSettings;
        private readonly IEventStream globalEvents;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Lazy so that no Timer is allocated unless a temporary disable is requested; ResetState
        /// and Dispose check IsValueCreated so they never create one just to stop it.
        /// </summary>
        private readonly Lazy<Timer> disableTimer;

        public CircuitBreakerStateManager(
            ICircuitBreakerStatePersistence circuitBreakerStatePersistence,
            ICircuitBreakerSettings circuitBreakerSettings,
            IEventStream globalEvents,
            IExceptionLogger exceptionLogger)
        {
            this.circuitBreakerStatePersistence = circuitBreakerStatePersistence;
            this.circuitBreakerSettings = circuitBreakerSettings;
            this.globalEvents = globalEvents;
            this.exceptionLogger = exceptionLogger;

            // Runs before the subscriptions are set up, so IsEnabled already holds the settings
            // value when the first login or logout message can arrive.
            this.SetEnabledStateFromRegistry();

            this.disableTimer = new Lazy<Timer>(this.CreateDisableTimer);

            // For each login, the filter reads the saved flag of the logged-in user; only when it
            // is true is the breaker triggered with the restore reason, and nothing is written
            // back because the value came from storage.
            ObservableExtensions.SubscribeSafe(
                this.globalEvents.Of<LoginMessage>()
                    .Where(_ => circuitBreakerStatePersistence.GetPersistedCircuitBreakerState()),
                _ => this.TriggerCircuitBreaker(CircuitBreakerStateChangeReason.RestoringPersistedCircuitBreakerState),
                this.exceptionLogger);
            ObservableExtensions.SubscribeSafe(
                this.globalEvents.Of<LogoutMessage>(),
                _ => this.ResetState(),
                this.exceptionLogger);
        }

        public bool IsTriggered { get; private set; }

        public bool IsEnabled { get; private set; }

        /// <summary>
        /// Flips the flag and notifies first, then saves IsTriggered, which is always true at that
        /// point, for the given user.
        /// </summary>
        public void TriggerCircuitBreaker(string userId)
        {
            this.TriggerCircuitBreaker(CircuitBreakerStateChangeReason.CircuitBreakerCriteriaHaveBeenMet);
            this.PersistCircuitBreakerState(userId, this.IsTriggered);
        }

        private void PersistCircuitBreakerState(string userId, bool isTriggered)
        {
            this.circuitBreakerStatePersistence.SaveCircuitBreakerState(userId, isTriggered);
        }

        private void TriggerCircuitBreaker(CircuitBreakerStateChangeReason reason)
        {
            this.IsTriggered = true;
            this.NotifyCircuitBreakerStateChange(reason);
        }

        private void NotifyCircuitBreakerStateChange(CircuitBreakerStateChangeReason changeReason)
        {
            var circuitBreakerStateMessage = new CircuitBreakerStateMessage(this.IsTriggered, changeReason);

            this.globalEvents.Push(circuitBreakerStateMessage);
        }

        /// <summary>
        /// Saves false before touching memory, so if saving throws, IsTriggered keeps its old value
        /// and no resolved message is pushed.
        /// </summary>
        public void ResetCircuitBreaker(string userId)
        {
            this.PersistCircuitBreakerState(userId, false);

            this.IsTriggered = false;
            this.NotifyCircuitBreakerStateChange(CircuitBreakerStateChangeReason.CircuitBreakerHasBeenResolved);
        }

        /// <summary>
        /// Only sets the flag; unlike trigger changes, no message is pushed, so listeners must read
        /// IsEnabled themselves.
        /// </summary>
        public void ChangeEnabledState(bool enable)
        {
            if (this.IsEnabled == enable)
            {
                return;
            }

            this.IsEnabled = enable;
        }

        /// <summary>
        /// Returns early when already disabled, so a second call during a disable neither extends
        /// nor shortens it. Otherwise the timer fires once after the period, with an infinite
        /// repeat interval, and applies the settings value again; with a 5-minute period and the
        /// setting on, the breaker is enabled again after about 5 minutes.
        /// </summary>
        public void DisableCircuitBreakerFor(TimeSpan period)
        {
            if (!this.IsEnabled)
            {
                return;
            }

            this.ChangeEnabledState(false);
            this.disableTimer.Value.Change(period, Timeout.InfiniteTimeSpan);
        }

        public void Dispose()
        {
            if (this.disableTimer.IsValueCreated)
            {
                this.disableTimer.Value.Dispose();
            }
        }

        private Timer CreateDisableTimer()
        {
            // Due time and period of -1 leave the timer disarmed until DisableCircuitBreakerFor
            // calls Change.
            return new Timer(_ => this.SetEnabledStateFromRegistry(), null, -1, -1);
        }

        /// <summary>
        /// Cancels a pending timer and applies the settings value right away, so a temporary
        /// disable does not carry over to the next user.
        /// </summary>
        private void ResetState()
        {
            this.IsTriggered = false;
            this.NotifyCircuitBreakerStateChange(CircuitBreakerStateChangeReason.UserHasLoggedOut);

            if (this.disableTimer.IsValueCreated)
            {
                this.disableTimer.Value.Change(-1, -1);
                this.SetEnabledStateFromRegistry();
            }
        }

        private void SetEnabledStateFromRegistry()
        {
            this.ChangeEnabledState(this.circuitBreakerSettings.CircuitBreakerEnabled);
        }
    }
}

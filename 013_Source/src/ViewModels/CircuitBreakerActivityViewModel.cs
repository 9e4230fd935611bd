/*
 * Adds a user-toggled checked state, with change notification, to the shared circuit-breaker
 * activity view model, and wraps the base initialization so an instance can be created and
 * populated in one expression.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ReactiveUI;

namespace ZentaNor.SyncClient.ViewModels
{
    public class CircuitBreakerActivityViewModel : CircuitBreakerActivityViewModelBase
    {
        private bool isChecked;

        public CircuitBreakerActivityViewModel(
            IPathHelper pathHelper,
            INdSyncProcessesHelper processesHelper,
            IExceptionLogger exceptionLogger,
            IActionLogger actionLogger)
            : base(pathHelper, processesHelper, exceptionLogger, actionLogger)
        {
        }

        public bool IsChecked
        {
            get => isChecked;
            set => this.RaiseAndSetIfChanged(ref isChecked, value);
        }

        /// <summary>
        /// Fills the shared display properties through the base class, then returns this same
        /// instance so construction and initialization chain.
        /// </summary>
        public CircuitBreakerActivityViewModel Initialize(CircuitBreakerActivity circuitBreakerActivity)
        {
            base.Initialize(circuitBreakerActivity);

            return this;
        }
    }
}

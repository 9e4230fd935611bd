/*
 * Shows the offer to switch back online only while the client is in offline mode and the
 * connection to ZentaNor reports Connected. Both flags are read once at construction and then
 * updated from the offline-mode message stream and the connection-state stream. Every change
 * recomputes visibility from both flags. The subscriptions and commands are disposed with the view
 * model.
 */
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter
{
    /// <summary>
    /// The activity center's offer to go back online: shown while the client works offline and ZentaNor can be reached.
    /// </summary>
    public class SwitchToOnlineModePopupViewModel : ViewModelReactiveObject
    {
        private readonly IOfflineModeManager offlineModeManager;
        private bool isOfflineMode;
        private bool isConnected;
        private bool isVisible;

        public SwitchToOnlineModePopupViewModel(IOfflineModeManager offlineModeManager, IConnectionMonitor connectionMonitor,
            IEventStream eventStream, IExceptionLogger exceptionLogger)
        {
            this.offlineModeManager = offlineModeManager;
            // The initial state is read before subscribing, so the popup is correct even if no
            // message ever arrives.
            isOfflineMode = offlineModeManager.IsOfflineMode();
            isConnected = connectionMonitor.GetCurrentConnectionState() == ConnectionToZentaNorState.Connected;
            UpdateVisibility();

            eventStream.Of<OfflineModeChangedMessage>()
                .SubscribeUISafe(message =>
                {
                    isOfflineMode = message.IsOfflineMode;
                    UpdateVisibility();
                }, exceptionLogger)
                .DisposeWith(this);

            connectionMonitor.ConnectionStateChangedObservable
                .SubscribeUISafe(state =>
                {
                    // Any state other than Connected counts as disconnected. For example, offline
                    // is true and the state turns Connected, so the popup shows; a later state of
                    // any other value hides it again.
                    isConnected = state == ConnectionToZentaNorState.Connected;
                    UpdateVisibility();
                }, exceptionLogger)
                .DisposeWith(this);

            // The popup is not hidden here. IsVisible changes only through UpdateVisibility or
            // CloseCommand, so it hides once an offline-mode message reports online mode.
            SwitchToOnlineModeCommand = ReactiveCommand.Create()
                .OnExecuteCompletedSafe(_ => offlineModeManager.SwitchOfflineMode(false), exceptionLogger)
                .DisposeWith(this);

            // Closing hides the popup only until the next offline-mode or connection message,
            // which recomputes visibility and may show it again.
            CloseCommand = ReactiveCommand.Create()
                .OnExecuteCompletedSafe(_ => IsVisible = false, exceptionLogger)
                .DisposeWith(this);
        }

        public bool IsVisible
        {
            get => isVisible;
            set => this.RaiseAndSetIfChanged(ref isVisible, value);
        }

        public IReactiveCommand<object> SwitchToOnlineModeCommand { get; }

        public IReactiveCommand<object> CloseCommand { get; }

        private void UpdateVisibility()
        {
            IsVisible = isOfflineMode && isConnected;
        }
    }
}

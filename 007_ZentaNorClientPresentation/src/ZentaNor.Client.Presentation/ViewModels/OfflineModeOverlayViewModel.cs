/*
 * Shows an offline-mode overlay while the user is logged in and the client is in offline mode, and
 * offers a command to go back online. Login and offline state are read from their providers at
 * construction and by ReloadState. Messages on the global event stream then keep them current, and
 * each change recomputes IsVisible. The go-online command is enabled only while an internet
 * connection is reported, and that is tracked separately from visibility.
 */
using System;
using System.Reactive.Concurrency;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// View model for <see cref="Presentation.OfflineModeOverlay"/> control.
    /// </summary>
    public class OfflineModeOverlayViewModel : ViewModelReactiveObject
    {
        private readonly IOfflineModeManager offlineModeManager;
        private readonly IEventStream eventStream;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IInternetConnectionAdapter internetConnectionAdapter;
        private readonly IPlatformConnectionStateProvider platformConnectionStateProvider;

        private bool isVisible;
        /// <summary>
        /// Written by message handlers and ReloadState, and combined only in UpdateVisibility.
        /// </summary>
        private volatile bool isOfflineMode;
        private volatile bool isLoggedIn;
        private bool canGoOnline;

        /// <summary>
        /// Plain constructor
        /// </summary>
        /// <param name="offlineModeManager">Core service for managing offline mode state in application.</param>
        /// <param name="eventStream">Client's global event stream.</param>
        /// <param name="exceptionLogger">Log handled exceptions.</param>
        /// <param name="internetConnectionAdapter">Checks for active internet connection.</param>
        /// <param name="platformConnectionStateProvider">Probides auth state</param>
        public OfflineModeOverlayViewModel(
            IOfflineModeManager offlineModeManager,
            IEventStream eventStream,
            IExceptionLogger exceptionLogger,
            IInternetConnectionAdapter internetConnectionAdapter,
            IPlatformConnectionStateProvider platformConnectionStateProvider)
        {
            this.offlineModeManager = offlineModeManager;
            this.eventStream = eventStream;
            this.exceptionLogger = exceptionLogger;
            this.internetConnectionAdapter = internetConnectionAdapter;
            this.platformConnectionStateProvider = platformConnectionStateProvider;

            // Initial state comes straight from the providers, so the overlay is correct before
            // any message arrives.
            CanGoOnline = internetConnectionAdapter.IsInternetConnected();

            isLoggedIn = platformConnectionStateProvider.IsClientAuthenticated();
            isOfflineMode = offlineModeManager.IsOfflineMode();

            UpdateVisibility();

            // An offline confirmation is handled like a logout: the overlay hides until a login
            // message or ReloadState sets the flag again.
            eventStream.Of<OfflineConfirmaitonMessage>()
                       .SubscribeUISafe(_ =>
                       {
                           isLoggedIn = false;
                           UpdateVisibility();
                       }, exceptionLogger);

            eventStream.Of<LogoutMessage>()
                       .SubscribeUISafe(_ =>
                       {
                           isLoggedIn = false;
                           UpdateVisibility();
                       }, exceptionLogger);

            // LoginMessage and AlreadyLoggedInMessage both mark the user as logged in, so the
            // overlay appears at once if offline mode is already on.
            eventStream.Of<LoginMessage>()
                       .SubscribeUISafe(_ =>
                       {
                           isLoggedIn = true;
                           UpdateVisibility();
                       }, exceptionLogger);
            eventStream.Of<AlreadyLoggedInMessage>()
                       .SubscribeUISafe(_ =>
                       {
                           isLoggedIn = true;
                           UpdateVisibility();
                       }, exceptionLogger);

            // The offline state is taken from the message itself rather than from a new query of
            // the manager.
            eventStream.Of<OfflineModeChangedMessage>()
                       .SubscribeUISafe(message =>
                       {
                           isOfflineMode = message.IsOfflineMode;
                           UpdateVisibility();
                       }, exceptionLogger)
                       .DisposeWith(this);

            // Only the command's enabled state follows the connection; visibility does not depend
            // on it.
            eventStream.Of<SystemInternetConnectionStateChangedMessage>()
                       .SubscribeUISafe(connectionStateMessage => { CanGoOnline = connectionStateMessage.IsInternetConnected; }, exceptionLogger)
                       .DisposeWith(this);

            // WhenAnyValue on CanGoOnline drives whether the command can execute, so it stays
            // disabled while no internet connection is reported.
            GoOnlineCommand = ReactiveCommand.Create(this.WhenAnyValue(viewModel => viewModel.CanGoOnline))
                                             .DisposeWith(this);
            GoOnlineCommand.SubscribeSafe(_ =>
                                          {
                                              // After offline mode is switched off, ReloadState
                                              // re-reads both flags from the providers, so the
                                              // overlay updates without waiting for an
                                              // OfflineModeChangedMessage.
                                              offlineModeManager.SwitchOfflineMode(false);
                                              ReloadState();
                                          },
                                           exceptionLogger)
                             .DisposeWith(this);
        }

        /// <summary>
        /// Updates the state of the view model from auth/offlie mode manager.
        /// </summary>
        public void ReloadState()
        {
            // Queries both providers afresh and recomputes visibility, discarding whatever the
            // message handlers last set.
            isLoggedIn = platformConnectionStateProvider.IsClientAuthenticated();
            isOfflineMode = offlineModeManager.IsOfflineMode();
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            // Example: logged in and offline shows the overlay; logged out while offline, or
            // logged in while online, hides it.
            IsVisible = isLoggedIn && isOfflineMode;
        }

        /// <summary>
        /// Command for going online.
        /// </summary>
        public IReactiveCommand<object> GoOnlineCommand { get; }

        /// <summary>
        /// Is true if user has internet connecitons.
        /// </summary>
        private bool CanGoOnline
        {
            // Private, yet changed through RaiseAndSetIfChanged, so the WhenAnyValue in the
            // constructor sees each change.
            get => canGoOnline;
            set => this.RaiseAndSetIfChanged(ref canGoOnline, value);
        }

        /// <summary>
        /// Is true if view needs to be visible.
        /// </summary>
        public bool IsVisible
        {
            get => isVisible;
            set => this.RaiseAndSetIfChanged(ref isVisible, value);
        }
    }
}

/*
 * Drives interactive sign-in for the host client and for extension clients, choosing an
 * embedded-browser form or a default-browser form from the login settings. The public ShowLogin
 * and TryLogin methods and the extensibility entry points, through CallExtensibilityLogin, fetch a
 * per-client LoginProcessLockersInfo and bracket their work with EnterLoginProcess and
 * ExitLoginProcess. Inside that bracket they loop over the private ShowLogin until the user is
 * authenticated, an error is reported, or the attempt is marked cancelled. Every form goes through
 * DoModalLogin, which resets and later sets the client's form locker so callers can Wait on it.
 * For extension clients, the final outcome goes to a callback that either pushes an event or
 * builds a result object.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows;
using ZentaNor.Client.COM;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Properties;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.ViewModels.Login;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Decorators.Extensions;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Presentation
{
    /// <summary>
    /// Holds one set of login lockers per client id and disposes them all in Dispose, so an
    /// instance should be disposed only after no login is running.
    /// </summary>
    public class RequestLoginProvider : IRequestLoginProvider, ILoginProvider, IDisposable
    {
        private readonly IDialogFactory dialogFactory;
        private readonly IAuthenticationAdapter authenticationAdapter;
        private readonly IEventStream globalEvents;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IInjectionContainer injectionContainer;
        private readonly IWebBrowserHelper webBrowserHelper;
        private readonly IHostSettingsProvider hostSettingsProvider;
        private readonly ILoginSettings loginSettings;
        private readonly IOfflineModeManager offlineModeManager;
        /// <summary>
        /// Keyed by client id, from host settings or from the extensibility caller. Every login
        /// path for the same id shares one entry, so their EnterLoginProcess, ExitLoginProcess,
        /// form locker and cancel flag are shared too.
        /// </summary>
        private readonly ConcurrentDictionary<string, LoginProcessLockersInfo> clientLoginLockers = new ConcurrentDictionary<string, LoginProcessLockersInfo>();

        /// <summary>
        /// Only stores its dependencies; no dialog, proxy or browser work happens until a login
        /// method is called.
        /// </summary>
        public RequestLoginProvider(
            IDialogFactory dialogFactory,
            IAuthenticationAdapter authenticationAdapter,
            IEventStream globalEvents,
            IExceptionLogger exceptionLogger,
            IInjectionContainer injectionContainer,
            IWebBrowserHelper webBrowserHelper,
            IHostSettingsProvider hostSettingsProvider,
            ILoginSettings loginSettings,
            IOfflineModeManager offlineModeManager)
        {
            this.dialogFactory = dialogFactory;
            this.authenticationAdapter = authenticationAdapter;
            this.globalEvents = globalEvents;
            this.exceptionLogger = exceptionLogger;
            this.injectionContainer = injectionContainer;
            this.webBrowserHelper = webBrowserHelper;
            this.hostSettingsProvider = hostSettingsProvider;
            this.loginSettings = loginSettings;
            this.offlineModeManager = offlineModeManager;
        }

        /// <summary>
        /// Picks the form type from the configured authorization method, so the view model passed
        /// in must match that method. Any other enum value throws ArgumentOutOfRangeException.
        /// </summary>
        private void ShowLoginDialog(IDialogFactory dialogFactoryToUse, IntPtr? parentWindowHandle, object viewModel)
        {
            switch (this.loginSettings.AuthorizationMethod)
            {
                case AuthorizationMethod.DefaultBrowser:
                    dialogFactoryToUse.ShowDialog<DefaultBrowserLoginForm>(parentWindowHandle, viewModel, true);
                    break;
                case AuthorizationMethod.EmbeddedBrowser:
                    dialogFactoryToUse.ShowDialog<LoginForm>(parentWindowHandle, viewModel, true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Asks listeners on the global event stream to close the dialogs belonging to the given
        /// extensibility instance. An empty id comes from GetExtensibilityInstanceId when no
        /// instance id is in the call context.
        /// </summary>
        private void CloseAllDialogs(string extensibilityInstanceId)
        {
            globalEvents.Push(new ForceCloseDialogsMessage { ClientId = extensibilityInstanceId });
        }

        /// <summary>
        /// Shows one login form and keeps the form locker unset for the whole time the form is
        /// open, so threads waiting on it stay blocked until the form closes.
        /// </summary>
        private void DoModalLogin(
            IExtensibilityDialogFactory extensibilityDialogFactory,
            IntPtr? parentWindowHandle,
            object viewModel,
            ManualResetEventSlim loginFormLocker)
        {
            try
            {
                // Cleared before the form opens so that a Wait by another caller blocks for this
                // dialog rather than returning at once.
                loginFormLocker.ResetIfSet();
                // The browser helper is restarted before each form is shown; the finally block
                // later shuts its engine down if needed.
                this.webBrowserHelper.Restart();

                // Extension clients supply their own dialog factory so the form opens in their
                // context; without one the injected factory is used.
                if (extensibilityDialogFactory != null)
                {
                    this.ShowLoginDialog(extensibilityDialogFactory, parentWindowHandle, viewModel);
                }
                else
                {
                    this.ShowLoginDialog(this.dialogFactory, parentWindowHandle, viewModel);
                }
            }
            finally
            {
                // Runs even when showing the form throws, so the engine shutdown and the release
                // of waiters never depend on the dialog ending normally.
                this.webBrowserHelper.ShutdownEoEngineIfNeeded();
                // Setting the locker last releases any thread blocked in LoginFormLocker.Wait, as
                // in TryLogin and CallExtensibilityLogin.
                loginFormLocker.Set();
            }
        }

        /// <summary>
        /// Runs the embedded-browser form for a specific extension client id and secret. It returns
        /// true when the form hit a navigation error or ended with a Failed result, and reports the
        /// form's final extensibility result through the out parameter.
        /// </summary>
        private bool ShowExtensibilityLogin(
            IExtensibilityDialogFactory extensibilityDialogFactory,
            string clientId,
            string clientSecret,
            string title,
            out ExtensibilityResult extensibilityLoginResult,
            ManualResetEventSlim loginFormLocker,
            IntPtr? parentWindowHandle = null)
        {
            // The process proxy is applied from the container before a view model is resolved,
            // which each login path here repeats before showing a form.
            ProxyHelper.SetProxyForProcess(this.injectionContainer);
            LoginFormViewModel viewModel = this.injectionContainer.Resolve<LoginFormViewModel>();

            // Important! Before DoModalLogin for injecting registered clientId and clientSecret into login form
            viewModel.SetApiInfo(clientId, clientSecret);
            viewModel.Title = title;
            
            this.DoModalLogin(extensibilityDialogFactory, parentWindowHandle, viewModel, loginFormLocker);

            // Important: get the result AFTER DoModalLogin, because it can change while the dialog is shown!
            extensibilityLoginResult = viewModel.ExtensibilityLoginResult;

            return viewModel.HasNavigatingError || viewModel.ExtensibilityLoginResult == ExtensibilityResult.Failed;
        }

        /// <summary>
        /// Same contract as ShowExtensibilityLogin, but for the default-browser form. There the
        /// error flag is ShowAuthenticationError, and Initialize takes the client credentials
        /// before the title is set.
        /// </summary>
        private bool ShowExtensibilityLoginWithDefaultBrowser(
            IExtensibilityDialogFactory extensibilityDialogFactory,
            string clientId,
            string clientSecret,
            string title,
            out ExtensibilityResult extensibilityLoginResult,
            ManualResetEventSlim loginFormLocker,
            IntPtr? parentWindowHandle = null)
        {
            ProxyHelper.SetProxyForProcess(this.injectionContainer);
            DefaultBrowserLoginFormViewModel viewModel = this.injectionContainer.Resolve<DefaultBrowserLoginFormViewModel>();

            viewModel.Initialize(clientId, clientSecret);
            viewModel.Title = title;

            this.DoModalLogin(extensibilityDialogFactory, parentWindowHandle, viewModel, loginFormLocker);
            // Read only after the modal form has closed, because the view model updates its result
            // while the form is open.
            extensibilityLoginResult = viewModel.ExtensibilityLoginResult;

            return viewModel.ShowAuthenticationError || viewModel.ExtensibilityLoginResult == ExtensibilityResult.Failed;
        }

        /// <summary>
        /// The instance id is read from the logical call context under the key "3dPartyInstanceId";
        /// a missing value becomes the empty string, so the result is never null.
        /// </summary>
        private string GetExtensibilityInstanceId() => (string)CallContext.LogicalGetData("3dPartyInstanceId") ?? string.Empty;

        /// <summary>
        /// GetOrAdd returns the existing entry for a known client id, so concurrent callers for one
        /// client always receive the same lockers object.
        /// </summary>
        private LoginProcessLockersInfo GetClientLocker(string clientId)
        {
            return this.clientLoginLockers.GetOrAdd(clientId, new LoginProcessLockersInfo(true));
        }

        /// <summary>
        /// Host-client login through the default browser. Passing null credentials to Initialize
        /// means no extension client id or secret is given. It returns true on an authentication
        /// error or a Failed result.
        /// </summary>
        private bool ShowLoginInternalWithDefaultBrowser(
            IExtensibilityDialogFactory extensibilityDialogFactory,
            ManualResetEventSlim loginFormLocker,
            IntPtr? parentWindowHandle = null)
        {
            ProxyHelper.SetProxyForProcess(this.injectionContainer);

            DefaultBrowserLoginFormViewModel viewModel =
                this.injectionContainer.Resolve<DefaultBrowserLoginFormViewModel>();
            viewModel.Initialize(null, null);

            this.DoModalLogin(extensibilityDialogFactory, parentWindowHandle, viewModel, loginFormLocker);

            return viewModel.ShowAuthenticationError || viewModel.ExtensibilityLoginResult == ExtensibilityResult.Failed;
        }

        /// <summary>
        /// Host-client login through the embedded browser, with no API info set on the view model;
        /// true means a navigation error or a Failed result.
        /// </summary>
        private bool ShowLoginInternal(
            IExtensibilityDialogFactory extensibilityDialogFactory,
            ManualResetEventSlim loginFormLocker,
            IntPtr? parentWindowHandle = null)
        {
            ProxyHelper.SetProxyForProcess(this.injectionContainer);

            LoginFormViewModel viewModel = this.injectionContainer.Resolve<LoginFormViewModel>();
            this.DoModalLogin(extensibilityDialogFactory, parentWindowHandle, viewModel, loginFormLocker);

            return viewModel.HasNavigatingError || viewModel.ExtensibilityLoginResult == ExtensibilityResult.Failed;
        }

        /// <summary>
        /// Routes to the host-client login that matches the authorization method. The returned flag
        /// means the form reported an error, not that a login succeeded.
        /// </summary>
        private bool ShowLogin(
            IExtensibilityDialogFactory extensibilityDialogFactory,
            ManualResetEventSlim loginFormLocker,
            IntPtr? parentWindowHandle = null)
        {
            switch (this.loginSettings.AuthorizationMethod)
            {
                case AuthorizationMethod.DefaultBrowser:
                    return this.ShowLoginInternalWithDefaultBrowser(extensibilityDialogFactory, loginFormLocker, parentWindowHandle);
                case AuthorizationMethod.EmbeddedBrowser:
                    return this.ShowLoginInternal(extensibilityDialogFactory, loginFormLocker, parentWindowHandle);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Disposes every per-client locker; an entry whose value is null is skipped by the
        /// null-conditional call.
        /// </summary>
        public void Dispose()
        {
            foreach (var lockers in this.clientLoginLockers)
            {
                lockers.Value?.Dispose();
            }

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A user counts as authenticated whenever the adapter reports a non-null user name; the
        /// login loops below re-read this after every form.
        /// </summary>
        public bool IsAuthenticated => this.authenticationAdapter.GetAuthenticatedUserName() != null;

        /// <summary>
        /// Returns true when a non-blank refresh token exists for the client. Otherwise it removes
        /// that client's access tokens first and returns false, so the caller goes on to show a
        /// fresh login.
        /// </summary>
        private bool CheckIfRenviDexRefreshTokenActive(string renviDexClientId)
        {
            if (!string.IsNullOrWhiteSpace(this.authenticationAdapter.GetRefreshToken(renviDexClientId)))
            {
                return true;
            }

            this.authenticationAdapter.RemoveAccessTokens(renviDexClientId);

            return false;
        }

        #region IRequestLoginProvider

        /// <summary>
        /// Shows the host-client login until the user signs in, a form error occurs, or the attempt
        /// is cancelled. The result is the private ShowLogin flag, so true means an error stopped
        /// the loop and false covers success, cancellation and offline mode.
        /// </summary>
        public bool ShowLogin(IntPtr? parentWindowHandle = null, bool showConfirmation = false, bool bypassOfflineMode = false)
        {
            // The lockers are keyed by the host settings' current client id, which is the same key
            // extension logins use when they pass that id.
            LoginProcessLockersInfo lockers = this.GetClientLocker(this.hostSettingsProvider.GetCurrentSettings().ClientId);
            try
            {
                // Paired with ExitLoginProcess in the finally block, so a throwing dialog still
                // leaves the login process.
                lockers.EnterLoginProcess();

                bool isLoginWasShown = false;

                do
                {
                    // If we're in offline mode and "bypassOfflineMode" flag is false
                    // so we don't want to see the login dialog in offline mode.
                    if (!bypassOfflineMode && this.offlineModeManager.IsOfflineMode())
                    {
                        // Marking the attempt as cancelled and breaking out returns false without
                        // ever opening a form while offline.
                        lockers.WasCanceledByUser = true;
                        break;
                    }

                    isLoginWasShown = this.ShowLogin(null, lockers.LoginFormLocker, parentWindowHandle);

                    // Reached when the form closed without error but no user name is known, for
                    // example when the user simply closed the form.
                    if (!isLoginWasShown && !this.IsAuthenticated)
                    {
                        // With confirmation requested and authentication on, the user is asked
                        // whether to continue offline. OK disables authentication and cancels the
                        // attempt; any other answer leaves the cancel flag as it was, so the loop
                        // opens the form again.
                        if (showConfirmation && this.authenticationAdapter.IsAuthenticationEnabled())
                        {
                            MessageBoxResult result = this.dialogFactory.ShowMessageBox(Resources.OfflineConfirmation, 
                                                                                        Resources.DialogTitle, 
                                                                                        MessageBoxButton.OKCancel, 
                                                                                        MessageBoxImage.Question, 
                                                                                        MessageBoxResult.None,
                                                                                        true);

                            if (result == MessageBoxResult.OK)
                            {
                                this.authenticationAdapter.DisableAuthentication();
                                lockers.WasCanceledByUser = true;
                            }
                        }
                        else
                        {
                            // Without the confirmation box, a form closed without signing in
                            // always ends the attempt.
                            lockers.WasCanceledByUser = true;
                        }
                    }
                } while (!this.IsAuthenticated && !isLoginWasShown && !(lockers.WasCanceledByUser ?? false));

                return isLoginWasShown;
            }
            finally
            {
                // Runs on every exit path, including the offline break and exceptions from
                // dialogs.
                lockers.ExitLoginProcess();
            }
        }

        /// <summary>
        /// Tries a host-client login in the background of other work and returns whether a user
        /// ends up authenticated. It is skipped entirely while offline, when already signed in, or
        /// while a suppression time lies in the future.
        /// </summary>
        public bool TryLogin()
        {
            LoginProcessLockersInfo lockers = this.GetClientLocker(this.hostSettingsProvider.GetCurrentSettings().ClientId);
            // Example: if the user earlier chose to suppress prompts for 4 hours,
            // SuppressLoginDueTime lies 4 hours after that moment, and until then this method
            // shows nothing and simply returns IsAuthenticated.
            if (!this.IsAuthenticated && !this.offlineModeManager.IsOfflineMode() &&
                (!this.authenticationAdapter.SuppressLoginDueTime.HasValue || this.authenticationAdapter.SuppressLoginDueTime < DateTime.UtcNow))
            {
                try
                {
                    lockers.EnterLoginProcess();

                    // Starts true so that, if the user signs in on the first form, the loop
                    // condition fails only on IsAuthenticated.
                    bool isConfirmationChecked = true;

                    do
                    {
                        // The error flag is ignored here; the loop decides only from
                        // IsAuthenticated and the user's answer below.
                        this.ShowLogin(null, lockers.LoginFormLocker);
                        // Waits until the form locker is set, which DoModalLogin does in its
                        // finally block once the form closes.
                        lockers.LoginFormLocker.Wait();

                        if (!this.IsAuthenticated)
                        {
                            // The suspend-login view model is disposed by the using block as soon
                            // as the confirmation window has closed.
                            using (var suspendLoginMessageVm = this.injectionContainer.Resolve<SuspendLoginMessageViewModel>())
                            {
                                // A null dialog result, such as closing the window, is treated
                                // like declining. The cancel flag is set to the opposite of the
                                // answer, so confirming shows the login form again and declining
                                // stops the loop.
                                isConfirmationChecked = this.dialogFactory.ShowDialog<SuspendLoginConfirmationWindow>(suspendLoginMessageVm, false) ?? false;
                                lockers.WasCanceledByUser = !isConfirmationChecked;

                                // Only a decline with "don't ask" checked sets a suppression time,
                                // counted in hours from the selected item's value. Every other
                                // answer clears it, so the next TryLogin prompts again.
                                if (!isConfirmationChecked && suspendLoginMessageVm.IsDontAskChecked)
                                {
                                    this.authenticationAdapter.SuppressLoginDueTime =
                                        DateTime.UtcNow.AddHours(suspendLoginMessageVm.SelectedTimeItem.Value);
                                }
                                else
                                {
                                    this.authenticationAdapter.SuppressLoginDueTime = null;
                                }
                            }
                        }
                    } while (!this.IsAuthenticated && isConfirmationChecked && !(lockers.WasCanceledByUser ?? false));
                }
                finally
                {
                    lockers.ExitLoginProcess();
                }
            }

            // Returned even when the guard skipped the dialog, so callers can treat the result as
            // the current authentication state.
            return this.IsAuthenticated;
        }

        #endregion

        #region IExtensibilityLoginProvider

        /// <summary>
        /// Shared core of both extensibility logins. It first makes sure the host client is signed
        /// in, then, if the requested client differs from the host's, runs the extension login form
        /// until its result leaves InProcess. Exceptions are logged and turn the result into
        /// Failed. The outcome, together with whether dialogs were force-closed, is passed to
        /// processLoginResult, whose return value becomes this method's result.
        /// </summary>
        private TResult CallExtensibilityLogin<TResult>(
            string title,
            string clientId,
            string clientSecret,
            IntPtr? parentWindowHandle,
            IExtensibilityDialogFactory extensibilityDialogFactory,
            HostInfo hostInfo,
            bool raiseEvent = true,
            Func<string, string, bool, ExtensibilityResult, bool, TResult> processLoginResult = null)
        {
            bool shouldCloseAllDialogs = false;
            // InProcess is the starting value; the extension login loop below runs only while the
            // result keeps it.
            ExtensibilityResult extensibilityLoginResult = ExtensibilityResult.InProcess;

            // Captured before the try so that the finally block can close this instance's dialogs
            // whatever happened.
            string extensibilityInstanceId = this.GetExtensibilityInstanceId();
            LoginProcessLockersInfo lockers = this.GetClientLocker(clientId);
            try
            {
                lockers.EnterLoginProcess();

                // While offline no form is shown; the result is LoginFailedOffline and the
                // caller's dialogs are closed.
                if (this.offlineModeManager.IsOfflineMode())
                {
                    shouldCloseAllDialogs = true;
                    lockers.WasCanceledByUser = true;
                    extensibilityLoginResult = ExtensibilityResult.LoginFailedOffline;
                }
                else
                {
                    // True when the requested credentials are the host's own, in which case no
                    // second extension login is needed.
                    bool isSameClientLogin = string.Equals(hostInfo.ClientId, clientId) &&
                                             string.Equals(hostInfo.ClientSecret, clientSecret);
                    // Let's see if authentication is enabled as a whole
                    bool isJustLoggedInRenviDex = this.authenticationAdapter.IsAuthenticationEnabled();
                    bool loggedInAsOffline = false;
                    // Repeats the host login while authentication is enabled, or while the request
                    // is for another client, until the user signs in, chooses offline or cancels.
                    // Example: with the host client "A" and a request for "B", the loop runs even
                    // if authentication is disabled.
                    while ((isJustLoggedInRenviDex || !isSameClientLogin) && !loggedInAsOffline && !this.IsAuthenticated && !(lockers.WasCanceledByUser ?? false))
                    {
                        // A non-blank refresh token for the host client skips showing the form. A
                        // blank one clears that client's access tokens and shows the host login.
                        if (!this.IsAuthenticated || !this.CheckIfRenviDexRefreshTokenActive(hostInfo.ClientId))
                        {
                            // A form error ends the whole attempt as Failed and closes the
                            // caller's dialogs.
                            if (this.ShowLogin(extensibilityDialogFactory, lockers.LoginFormLocker, parentWindowHandle))
                            {
                                extensibilityLoginResult = ExtensibilityResult.Failed;
                                shouldCloseAllDialogs = true;
                                break;
                            }

                            // Blocks until DoModalLogin has set the locker after the form closed.
                            lockers.LoginFormLocker.Wait();
                        }

                        // Re-read because the form may have changed whether authentication is
                        // enabled.
                        isJustLoggedInRenviDex = this.authenticationAdapter.IsAuthenticationEnabled();
                        if (isJustLoggedInRenviDex && !this.IsAuthenticated)
                        {
                            // The user is asked whether to go on offline, shown through the
                            // extension's own dialog factory.
                            var message = extensibilityDialogFactory.ShowMessageBox(
                                parentWindowHandle,
                                Resources.OfflineConfirmation, Resources.DialogTitle, MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.None, true);

                            // Let's check once more whether authorization was successful while we were showing confirm dialog
                            isJustLoggedInRenviDex = this.authenticationAdapter.IsAuthenticationEnabled();
                            if (isJustLoggedInRenviDex &&
                                !this.IsAuthenticated &&
                                message == MessageBoxResult.OK)
                            {
                                // Authentication is disabled only when the request is for the
                                // host's own credentials. For another client, the attempt is just
                                // marked cancelled and its dialogs are closed.
                                if (isSameClientLogin)
                                {
                                    this.authenticationAdapter.DisableAuthentication();
                                }
                                isJustLoggedInRenviDex = false;
                                shouldCloseAllDialogs = true;
                                loggedInAsOffline = true;
                                lockers.WasCanceledByUser = true;
                            }
                        }
                    }

                    // Reached after the loop or when it never ran; authenticated means the host
                    // login is in place.
                    if (this.IsAuthenticated)
                    {
                        if (hostInfo.ClientId == clientId && hostInfo.ClientSecret == clientSecret)
                        {
                            extensibilityLoginResult = ExtensibilityResult.Success;
                        }
                        else
                        {
                            // For a different client, the extension form is repeated while its
                            // result stays InProcess, that is, the user closed it without
                            // finishing.
                            while (extensibilityLoginResult == ExtensibilityResult.InProcess)
                            {
                                bool hasAuthenticationError = false;
                                // Any authorization method other than the two known ones throws,
                                // and the catch block below turns that into a Failed result.
                                switch (this.loginSettings.AuthorizationMethod)
                                {
                                    case AuthorizationMethod.DefaultBrowser:
                                        hasAuthenticationError = this.ShowExtensibilityLoginWithDefaultBrowser(
                                            extensibilityDialogFactory,
                                            clientId,
                                            clientSecret,
                                            title,
                                            out extensibilityLoginResult,
                                            lockers.LoginFormLocker,
                                            parentWindowHandle);
                                        break;
                                    case AuthorizationMethod.EmbeddedBrowser:
                                        hasAuthenticationError = this.ShowExtensibilityLogin(
                                            extensibilityDialogFactory, 
                                            clientId,
                                            clientSecret,
                                            title,
                                            out extensibilityLoginResult,
                                            lockers.LoginFormLocker,
                                            parentWindowHandle);
                                        break;
                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }

                                // An error from either form ends with Failed and closes the
                                // caller's dialogs instead of offering the offline prompt.
                                if (hasAuthenticationError)
                                {
                                    extensibilityLoginResult = ExtensibilityResult.Failed;
                                    shouldCloseAllDialogs = true;
                                    break;
                                }
                                else if (extensibilityLoginResult == ExtensibilityResult.InProcess)
                                {
                                    // Показываем MessageBox, только если нет ошибок аутентификации
                                    var message = extensibilityDialogFactory.ShowMessageBox(
                                        parentWindowHandle,
                                        Resources.OfflineConfirmation, Resources.DialogTitle, MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.None, false);

                                    // OK cancels the attempt while the result is still InProcess;
                                    // any other answer repeats the extension form.
                                    if (message == MessageBoxResult.OK)
                                    {
                                        shouldCloseAllDialogs = true;
                                        lockers.WasCanceledByUser = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if ((lockers.WasCanceledByUser ?? false) && isJustLoggedInRenviDex && isSameClientLogin)
                    {
                        this.authenticationAdapter.DisableAuthentication();
                        shouldCloseAllDialogs = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from a dialog, a container resolve or the adapter ends the attempt
                // as Failed and is logged, not thrown.
                extensibilityLoginResult = ExtensibilityResult.Failed;
                this.exceptionLogger.Log(ex, true, false);
            }
            finally
            {
                // Закрываем все окна, которые открыты через DialogFactory
                if (shouldCloseAllDialogs)
                {
                    // The close message goes out before the lockers are released, so other waiting
                    // logins start only after it has been pushed.
                    this.CloseAllDialogs(extensibilityInstanceId);
                }

                lockers.ExitLoginProcess();
            }

            // The callback runs after the finally block, so the lockers have already been released
            // when it is called. Its last argument is whether dialogs were force-closed.
            return processLoginResult(clientId, clientSecret, raiseEvent, extensibilityLoginResult, shouldCloseAllDialogs);
        }

        /// <summary>
        /// Event-based entry point: the outcome is pushed to the global event stream as an
        /// ExtensibilityLoginMessage. The returned bool is whether the caller's dialogs were
        /// force-closed, not whether the login succeeded.
        /// </summary>
        public bool ExtensibilityLogin(
            string title,
            string clientId,
            string clientSecret,
            IntPtr? parentWindowHandle,
            IExtensibilityDialogFactory extensibilityDialogFactory,
            HostInfo hostInfo,
            bool raiseEvent = true)
        {
            return this.CallExtensibilityLogin<bool>(
                title, 
                clientId, 
                clientSecret, 
                parentWindowHandle, 
                extensibilityDialogFactory, 
                hostInfo,
                raiseEvent: raiseEvent,
                (_clientId, _clientSecret, _raiseEvent, _result, _isOffline) =>
                {
                    // raise an event in the global event sink
                    this.globalEvents.Push(new ExtensibilityLoginMessage
                    {
                        ClientId = _clientId,
                        RaiseEvent = _raiseEvent,
                        Result = _result
                    });
                    // The parameter named _isOffline receives shouldCloseAllDialogs from
                    // CallExtensibilityLogin.
                    return _isOffline;
                });
        }

        /// <summary>
        /// Synchronous entry point: no event is pushed, raiseEvent is passed as false, and the
        /// caller receives the outcome as an ExtensibilityLoginResult object.
        /// </summary>
        public ExtensibilityLoginResult ExtensibilityLoginSynchronously(
            string title,
            string clientId,
            string clientSecret,
            IntPtr? parentWindowHandle,
            IExtensibilityDialogFactory extensibilityDialogFactory,
            HostInfo hostInfo)
        {
            return this.CallExtensibilityLogin(
                title, 
                clientId, 
                clientSecret, 
                parentWindowHandle, 
                extensibilityDialogFactory, 
                hostInfo,
                false,
                (_clientId, _clientSecret, _raiseEvent, _result, _isOffline) =>
                {
                    var extensibilityLoginResult = new ExtensibilityLoginResult();
                    // The fourth value stored is again whether dialogs were force-closed, passed
                    // through the _isOffline parameter.
                    extensibilityLoginResult.InitializeResult(_clientId, _clientSecret, _result, _isOffline);

                    return extensibilityLoginResult;
                }
            );
        }

        #endregion
    }
}

/*
 * Drives a login dialog that signs the user in through the system browser using a PKCE sign-in
 * sequence. Opening the login URL (by hand, or on load when the user enabled it and the machine is
 * online) runs the sign-in off the UI thread with a five-minute timeout. The outcome goes to
 * ProcessLoginResult. In normal mode it either authenticates the user or reports that someone is
 * already logged in. In extensibility mode, chosen when Initialize gets both a client id and a
 * secret, it checks that the browser account matches the current user before saving tokens.
 * Initialize must run before a login attempt, because the attempt reads the client options it
 * stores.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using ZentaNor.Authorization.PKCE;
using ZentaNor.Authorization.PKCE.Models.PkceRequestModels;
using ZentaNor.Authorization.PKCE.Models.PkceResponseModels;
using ZentaNor.Client.COM;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.Login
{
    /// <summary>
    /// The dialog closes with true once a login has finished, including extensibility mismatches.
    /// It closes with false on cancel. A failed normal or errored attempt leaves it open with the
    /// error shown so the user can retry.
    /// </summary>
    public class DefaultBrowserLoginFormViewModel : DialogReactiveObject
    {
        private readonly IExceptionLogger exceptionLogger;
        private readonly IAuthenticationAdapter authenticationAdapter;
        private readonly IMessageProvider messageProvider;
        private readonly IEventStream globalEvents;
        private readonly ILoginSettings loginSettings;
        private readonly IOfflineModeManager offlineModeManager;
        private readonly IInternetConnectionAdapter internetConnectionAdapter;

        public DefaultBrowserLoginFormViewModel(IExceptionLogger exceptionLogger, IAuthenticationAdapter adapter, IMessageProvider messageProvider, IEventStream globalEvents,
            ILoginSettings loginSettings, IOfflineModeManager offlineModeManager, IInternetConnectionAdapter internetConnectionAdapter)
        {
            this.exceptionLogger = exceptionLogger;
            this.authenticationAdapter = adapter;
            this.messageProvider = messageProvider;
            this.globalEvents = globalEvents;
            this.loginSettings = loginSettings;
            this.offlineModeManager = offlineModeManager;
            this.internetConnectionAdapter = internetConnectionAdapter;

            // Top-most is dropped while the browser is in use and restored when an attempt throws,
            // so the dialog returns to the front.
            IsDialogTopMost = true;
            OpenBrowserAutomatically = loginSettings.OpenBrowserAutomatically;
            IsOfflineMode = offlineModeManager.IsOfflineMode();

            // Disposing the subscription stops a late sign-in result from being processed after
            // cancel. Cancelling the token ends the blocking sign-in call.
            CancelCommand = ReactiveCommandHelper.CreateSyncCommand(_ =>
            {
                openLoginUrlCommandSubscription?.Dispose();

                cancellationTokenSource?.Cancel();

                CloseDialogCommand.Execute(false);
            });

            ViewLoaded = ReactiveCommandHelper.CreateSyncCommand(_ =>
            {
                // Auto-opening needs both the saved preference and a live connection; otherwise
                // the user must press the open command.
                if (OpenBrowserAutomatically && internetConnectionAdapter.IsInternetConnected())
                {
                    OpenLoginUrlCommand.Execute(null);
                }
            });

            ViewUnloaded = ReactiveCommandHelper.CreateSyncCommand(_ =>
            {
                // Persists the checkbox state only when the view unloads, not on each toggle.
                loginSettings.OpenBrowserAutomatically = OpenBrowserAutomatically;
                loginSettings.Save();
            });

            OpenLoginUrlCommand = ReactiveCommand.Create();

            // Each execution resets the error flag and marks a login in progress. Switch keeps
            // only the newest attempt, so a result from an earlier attempt is dropped once a new
            // one starts.
            openLoginUrlCommandSubscription = OpenLoginUrlCommand
                .Do(_ =>
                {
                    ShowAuthenticationError = false;
                    IsLoginInProcess = true;
                    IsDialogTopMost = false;
                })
                .Select(_ => OpenLoginUrl())
                .Switch()
                .SubscribeUISafe(ProcessLoginResult, exceptionLogger);

            // Reuses CancelCommand so the pending attempt is torn down and the dialog closes with
            // false after switching modes.
            SwitchToOfflineModeCommand = ReactiveCommandHelper.CreateSyncCommand(_ =>
            {
                offlineModeManager.SwitchOfflineMode(true);
                CancelCommand.Execute(null);
            }).DisposeWith(this);

            // Stays NONE until a login result sets it; callers read it after the dialog closes.
            ExtensibilityLoginResult = ExtensibilityResult.NONE;
        }

        /// <summary>
        /// Each call cancels and disposes the previous token source before creating one that
        /// cancels itself after five minutes. Observable.Start runs the blocking sign-in on a
        /// background scheduler. Any exception, including cancellation or timeout, is turned into a
        /// result with HasError instead of an error notification, so the command subscription
        /// survives and later attempts still work.
        /// </summary>
        private IObservable<DefaultBrowserLoginResult> OpenLoginUrl()
        {
            cancellationTokenSource?.Cancel();
            cancellationTokenSource?.Dispose();
            cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromMinutes(5));
            // Cleared while waiting for the browser and set again in ProcessLoginResult when any
            // result arrives.
            IsActivated = false;

            return System.Reactive.Linq.Observable.Start(() =>
            {
                var result = new DefaultBrowserLoginResult();
                try
                {
                    // Uses the client options stored by Initialize, blocking until the browser
                    // returns an authorization code or the token is cancelled.
                    result.AuthorizationResponse = AuthorizationProvider.BeginSignInSequenceAsync(clientOptions, cancellationTokenSource.Token).ConfigureAwait(false).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    IsDialogTopMost = true;
                    result.HasError = true;
                    result.Error = ex;
                    exceptionLogger.Log(ex, true, false);
                }

                return result;
            });
        }

        /// <summary>
        /// Results are handled in one of three ways: an error result, extensibility mode, or normal
        /// login.
        /// </summary>
        private void ProcessLoginResult(DefaultBrowserLoginResult result)
        {
            exceptionLogger.Process(() =>
            {
                IsActivated = true;
                if (result.HasError)
                {
                    ShowAuthenticationError = true;
                    IsLoginInProcess = false;
                    ExtensibilityLoginResult = ExtensibilityResult.ERROR;
                    return;
                }

                // Extensibility login requires a user already signed in. A missing user gives
                // NOT_AUTHENTICATED, a failed token or user-info call gives ERROR, and differing
                // ids give USER_MISMATCH. Tokens are saved only when both ids are equal.
                if (isExtensibilityLogin)
                {
                    var userInfo = authenticationAdapter.GetAuthenticatedUserInfo();
                    if (userInfo == null)
                    {
                        ExtensibilityLoginResult = ExtensibilityResult.NOT_AUTHENTICATED;
                        CloseDialogCommand.Execute(true);
                        return;
                    }

                    Rest.Client.DTO.NdUserInfo extensibilityUserInfo = null;
                    Rest.Client.DTO.NdRefreshTokenResponse tokens = null;

                    // Failures here are logged and swallowed; extensibilityUserInfo then stays
                    // null and the check below reports ERROR.
                    try
                    {
                        tokens = authenticationAdapter.ObtainAccessToken(ToNdAuthorizationDataModel(result.AuthorizationResponse.AuthorizationDataModel), clientOptions.ClientId, clientOptions.ClientSecret);
                        // If the exchange returns null tokens, a null access token is passed on.
                        extensibilityUserInfo = authenticationAdapter.GetUserInfo(tokens?.AccessToken);
                    }
                    catch (Exception ex)
                    {
                        exceptionLogger.Log(ex, true, false);
                    }

                    if (extensibilityUserInfo == null)
                    {
                        ExtensibilityLoginResult = ExtensibilityResult.ERROR;
                        CloseDialogCommand.Execute(true);
                        return;
                    }

                    if (userInfo.Id.Equals(extensibilityUserInfo.Id))
                    {
                        authenticationAdapter.SaveAccessToken(tokens, clientOptions.ClientId, clientOptions.ClientSecret);
                        ExtensibilityLoginResult = ExtensibilityResult.OK;
                    }
                    else
                    {
                        ExtensibilityLoginResult = ExtensibilityResult.USER_MISMATCH;
                    }

                    CloseDialogCommand.Execute(true);
                    return;
                }

                // An empty user name means nobody is logged in yet, so the authorization code and
                // verifier are used to authenticate. A failure keeps the dialog open with the
                // error visible.
                var username = authenticationAdapter.GetAuthenticatedUserName();
                if (string.IsNullOrEmpty(username))
                {
                    if (!authenticationAdapter.Authenticate(ToNdAuthorizationDataModel(result.AuthorizationResponse.AuthorizationDataModel)))
                    {
                        ShowAuthenticationError = true;
                        IsLoginInProcess = false;
                        ExtensibilityLoginResult = ExtensibilityResult.ERROR;
                        return;
                    }

                    CloseDialogCommand.Execute(true);

                    // Announced after the dialog is told to close, so listeners react to a
                    // completed login.
                    globalEvents.Push(new LoginMessage());
                    return;
                }

                // Someone is already logged in: the user is told who, listeners are notified, and
                // the dialog closes with true without authenticating again.
                messageProvider.ShowInformation(string.Format(Resources.AlreadyLoggedIn, username), true);

                globalEvents.Push(new AlreadyLoggedInMessage());

                CloseDialogCommand.Execute(true);
            }, () =>
            {
                CloseDialogCommand.Execute(false);
            });
        }

        /// <summary>
        /// Carries over only the authorization code and code verifier needed for the token
        /// exchange.
        /// </summary>
        private PkceAuthorizationData ToNdAuthorizationDataModel(AuthorizationDataModel authorizationDataModel)
        {
            return new PkceAuthorizationData
                   {
                       AuthorizationCode = authorizationDataModel.AuthorizationCode,
                       CodeVerifier = authorizationDataModel.CodeVerifier
                   };
        }

        /// <summary>
        /// Both values must be non-empty for extensibility mode. For example, a client id with a
        /// null secret gives normal mode, though both values are still passed when fetching the
        /// configuration.
        /// </summary>
        public void Initialize(string clientId = null, string clientSecret = null)
        {
            isExtensibilityLogin = !string.IsNullOrEmpty(clientId) && !string.IsNullOrEmpty(clientSecret);
            clientOptions = authenticationAdapter.GetAuthenticationConfiguration(clientId, clientSecret).ClientOptions;
        }

        public IReactiveCommand<object> CancelCommand { get; set; }

        public IReactiveCommand<object> OpenLoginUrlCommand { get; set; }

        public IReactiveCommand<object> SwitchToOfflineModeCommand { get; set; }

        public IReactiveCommand<object> ViewLoaded { get; private set; }

        public IReactiveCommand<object> ViewUnloaded { get; private set; }

        public string Title
        {
            get => title;
            set => this.RaiseAndSetIfChanged(ref title, value);
        }

        public bool IsLoginInProcess
        {
            get => isLoginInProcess;
            set => this.RaiseAndSetIfChanged(ref isLoginInProcess, value);
        }

        public bool ShowAuthenticationError
        {
            get => showAuthenticationError;
            set => this.RaiseAndSetIfChanged(ref showAuthenticationError, value);
        }

        public bool IsDialogTopMost
        {
            get => isDialogTopMost;
            set => this.RaiseAndSetIfChanged(ref isDialogTopMost, value);
        }

        public bool OpenBrowserAutomatically
        {
            get => openBrowserAutomatically;
            set => this.RaiseAndSetIfChanged(ref openBrowserAutomatically, value);
        }

        /// <summary>
        /// Plain property without change notification; it is read after the dialog closes rather
        /// than bound.
        /// </summary>
        public ExtensibilityResult ExtensibilityLoginResult { get; set; }

        public bool IsActivated
        {
            get => isActivated;
            set => this.RaiseAndSetIfChanged(ref isActivated, value);
        }

        /// <summary>
        /// Captured once at construction and not refreshed when SwitchToOfflineModeCommand runs.
        /// </summary>
        public bool IsOfflineMode { get; set; }

        private string title;
        private bool isLoginInProcess;
        private bool showAuthenticationError;
        private bool isDialogTopMost;
        private bool openBrowserAutomatically;
        private ClientOptions clientOptions;
        /// <summary>
        /// Replaced on every login attempt and cancelled by CancelCommand.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Held so CancelCommand can stop the login pipeline.
        /// </summary>
        private IDisposable openLoginUrlCommandSubscription;
        private bool isExtensibilityLogin;
        private bool isActivated;
    }
}

/*
 * Runs a login dialog in which an embedded browser goes through a logout and then an OAuth
 * sign-in, and records the outcome in ExtensibilityLoginResult. The constructor binds the view's
 * browser events to private handlers and reads a default authentication configuration. Loaded then
 * replaces it with one built from the credentials stored by SetApiInfo. GoToLogout sends the
 * browser to the logout URI. BeforeNavigate clears isLogoutRequestHandled on that URI, UrlChanged
 * then redirects to the OAuth URI, and BeforeNavigate intercepts the redirect URI and closes the
 * dialog. Load failures set HasNavigatingError, which drives the error message, the offline option
 * and ShowLoading.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Web;
using System.Windows.Input;
using EO.WebBrowser;
using ZentaNor.Client.COM;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Extensions;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Models.V1;
using ReactiveUI;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.Client.Presentation.ViewModels.Login
{
    public class LoginFormViewModel : DialogReactiveObject
    {
        private readonly IExceptionLogger exceptionLogger;
        private readonly IAuthenticationAdapter authenticationAdapter;
        private readonly IMessageProvider messageProvider;
        private readonly IEventStream globalEvents;
        private readonly IInternetConnectionAdapter internetConnectionAdapter;
        private readonly IProcessesHelper processesHelper;
        private readonly IOfflineModeManager offlineModeManager;

        /// <summary>
        /// Holds LogoutUri, OAuthUri, ValidRedirectUriString and StateValue for the handlers. It is
        /// replaced in Loaded, so later navigations use the credential-specific configuration.
        /// </summary>
        private AuthenticationConfiguration authenticationConfiguration;

        private Uri navigatingUrl;

        private bool showLoading;

        private bool showWebBrowser;

        private bool hasNavigatingError;

        private string navigatingErrorMessage;

        private string title;

        /// <summary>
        /// While false, the next URL change to any page other than about:blank sends the browser to
        /// the OAuth URI. It starts false and is cleared again whenever BeforeNavigate sees the
        /// logout URI.
        /// </summary>
        private bool isLogoutRequestHandled;

        /// <summary>
        /// Set once a redirect has been handled in BeforeNavigate. While it is true, OnLoadFailed
        /// hides the browser but does not raise HasNavigatingError.
        /// </summary>
        private bool isLoginProcessFinished;

        private bool showSwitchOfflineOption;
        private string apiClientId;
        private string apiClientSecret;
        private string oAuthUrl;
        private const string ERROR_URL = "res://ieframe.dll/";
        /// <summary>
        /// Compared case-insensitively with Uri.AbsoluteUri in UrlChanged, so blank pages neither
        /// trigger the OAuth redirect nor reveal the browser.
        /// </summary>
        private const string EMPTY_URL = "about:blank";
        private const string USERNAME_ELEMENT_NAME = "username";
        private const string VALUE_FIELD = "value";
        // hard-coded separator.
        private const char HOST_NAME_DELIMITER = '-';

        /// <summary>
        /// Every command and subscription created here is tied to this view model's lifetime
        /// through DisposeWith, except the two WhenAny subscriptions.
        /// </summary>
        public LoginFormViewModel(IExceptionLogger exceptionLogger, IAuthenticationAdapter adapter,
            IMessageProvider messageProvider, IEventStream globalEvents,
            IInternetConnectionAdapter InternetConnectionAdapter, ZentaNor.Client.Common.Contracts.Interfaces.IProcessesHelper processesHelper, 
            ZentaNor.Client.Common.Contracts.Interfaces.IOfflineModeManager offlineModeManager)
        {
            this.exceptionLogger = exceptionLogger;
            authenticationAdapter = adapter;
            this.messageProvider = messageProvider;
            this.globalEvents = globalEvents;
            internetConnectionAdapter = InternetConnectionAdapter;
            this.processesHelper = processesHelper;
            this.offlineModeManager = offlineModeManager;

            ViewLoadedCommand = ReactiveCommandHelper.CreateSyncCommand(_ => { Loaded(); }).DisposeWith(this);

            GoToLogoutCommand = ReactiveCommand.Create().DisposeWith(this);
            GoToLogoutCommand.SubscribeUISafe(_ => { GoToLogout(); }, this.exceptionLogger).DisposeWith(this);

            BeforeNavigateCommand = ReactiveCommandHelper
                .CreateSyncCommand(cancelEventArgs =>
                {
                    // A direct cast, so a parameter of any other type throws InvalidCastException
                    // instead of being ignored.
                    BeforeNavigate((BeforeNavigateEventArgsWrapper) cancelEventArgs);
                }).DisposeWith(this);

            UrlChangedCommand = ReactiveCommandHelper
                .CreateSyncCommand(uri =>
                {
                    UrlChanged((Uri) uri);
                }).DisposeWith(this);

            NewWindowCommand = ReactiveCommand.Create().DisposeWith(this);
            NewWindowCommand.SubscribeSafe(args =>
            {
                // The 'as' cast yields null for an unexpected argument, and OpenUrlInNewWindow
                // ignores null.
                OpenUrlInNewWindow(args as NewWindowEventArgs);
            }, this.exceptionLogger).DisposeWith(this);

            LoadFailedCommand = ReactiveCommand.Create().DisposeWith(this);
            LoadFailedCommand.SubscribeSafe(args =>
            {
                OnLoadFailed(args as LoadFailedEventArgs);
            }, this.exceptionLogger).DisposeWith(this);

            SwitchToOfflineModeCommand = ReactiveCommandHelper.CreateSyncCommand(_ =>
            {
                // Closing with false takes the dialog down without a login result, after offline
                // mode has been turned on.
                this.offlineModeManager.SwitchOfflineMode(true);
                CloseDialogCommand.Execute(false);
            }).DisposeWith(this);

            // Stays Canceled unless BeforeNavigate assigns another outcome.
            ExtensibilityLoginResult = ExtensibilityResult.Canceled;

            // ShowLoading is true only while neither the browser nor an error is shown. For
            // example, ShowWebBrowser false and HasNavigatingError false gives true, and either
            // flag becoming true gives false.
            this.WhenAny(x => x.ShowWebBrowser, x => x.HasNavigatingError,
                    (showbrowser, hasNavError) => !showbrowser.Value && !hasNavError.Value)
                .SubscribeSafe(x => ShowLoading = x, this.exceptionLogger);

            // Only transitions to true recompute the message; clearing the error leaves the old
            // text in place.
            this.WhenAnyValue(x => x.HasNavigatingError).Where(hasError => hasError)
                .SubscribeUISafe(value => UpdateNavigationError(), this.exceptionLogger);

            authenticationConfiguration = adapter.GetAuthenticationConfiguration();
            // OAuthUrl is filled before the view loads; Loaded overwrites it.
            OAuthUrl = authenticationConfiguration.OAuthUri.ToString();
        }

        private void OnLoadFailed(LoadFailedEventArgs args)
        {
            // Aborted loads leave the browser and error state untouched; every other error code
            // hides the browser.
            if (args.ErrorCode == ErrorCode.OperationAborted)
            {
                return;
            }
            ShowWebBrowser = false;
            if (!isLoginProcessFinished)
            {
                HasNavigatingError = true;
            }
        }

        private void OpenUrlInNewWindow(NewWindowEventArgs args)
        {
            // Only absolute http or https targets are passed on, as a process start target,
            // instead of being opened inside the dialog; anything else is dropped.
            if (args != null && IsWebUrl(args.TargetUrl, out var targetUri))
            {
                var psi = new ProcessStartInfo(targetUri.AbsoluteUri);
                processesHelper.StartProcess(psi);
            }
        }

        private static bool IsWebUrl(string url, out Uri uri)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                   && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        public void SetApiInfo(string clientId, string clientSecret)
        {
            apiClientId = clientId;
            apiClientSecret = clientSecret;
        }

        /// <summary>
        /// Both values must be non-blank; if only one is set, BeforeNavigate takes the ordinary
        /// sign-in path.
        /// </summary>
        private bool Has3DPartyHostInfo()
        {
            return !string.IsNullOrWhiteSpace(apiClientId) && !string.IsNullOrWhiteSpace(apiClientSecret);
        }

        private void GoToLogout()
        {
            isLoginProcessFinished = false;
            HasNavigatingError = false;
            ShowWebBrowser = false;
            // Resetting to null first guarantees a change notification, since RaiseAndSetIfChanged
            // stays silent when LogoutUri equals the current value.
            NavigatingUrl = null;
            NavigatingUrl = authenticationConfiguration.LogoutUri;
        }

        private void Loaded()
        {
            // The second delegate passed to Process closes the dialog with false.
            exceptionLogger.Process(() =>
            {
                // Uses whatever SetApiInfo stored, which is null if it was never called.
                authenticationConfiguration = authenticationAdapter.GetAuthenticationConfiguration(apiClientId, apiClientSecret);
                OAuthUrl = authenticationConfiguration.OAuthUri.ToString();

                isLoginProcessFinished = false;
                HasNavigatingError = false;
                ShowWebBrowser = false;
            }, () => { CloseDialogCommand.Execute(false); });
        }

        private void BeforeNavigate(BeforeNavigateEventArgsWrapper args)
        {
            exceptionLogger.Process(() =>
            {
                // Reaching the logout URI arms the redirect in UrlChanged, and the navigation is
                // allowed to continue.
                if (args.NewUrl.Equals(authenticationConfiguration.LogoutUri.AbsoluteUri,
                    StringComparison.OrdinalIgnoreCase))
                {
                    isLogoutRequestHandled = false;
                    return;
                }

                if (Has3DPartyHostInfo())
                {
                    // A prefix match, so a redirect that carries query parameters, such as an
                    // authorization code, still matches.
                    if (args.NewUrl.StartsWith(authenticationConfiguration.ValidRedirectUriString,
                        StringComparison.OrdinalIgnoreCase))
                    {
                        var context = authenticationAdapter.GetAuthenticatedUserInfo();
                        // No authenticated user in the host is reported as a successful host
                        // logout.
                        if (context == null)
                        {
                            ExtensibilityLoginResult = ExtensibilityResult.HostLogoutSuccessful;
                        }
                        else
                        {
                            NdUserInfo userInfo = null;
                            try
                            {
                                userInfo = authenticationAdapter.GetUserInfo(new Uri(args.NewUrl), apiClientId, apiClientSecret);
                            }
                            catch (Exception ex)
                            {
                                // A failed user lookup is only logged; userInfo stays null and is
                                // classified below.
                                exceptionLogger.Log(ex);
                            }

                            // Example: context.Id 42 and userInfo.Id 42 saves the token and
                            // reports success. A null userInfo gives HostLoginFailed. userInfo.Id
                            // 7 reports that another user is logged in.
                            var isEqual = context.Id.Equals(userInfo?.Id);
                            if (isEqual)
                            {
                                authenticationAdapter.SaveAccessToken(new Uri(args.NewUrl), apiClientId, apiClientSecret);

                                ExtensibilityLoginResult = ExtensibilityResult.HostLoginSuccessful;
                            }
                            else if (userInfo == null)
                            {
                                ExtensibilityLoginResult = ExtensibilityResult.HostLoginFailed;
                            }
                            else
                            {
                                ExtensibilityLoginResult = ExtensibilityResult.HostLoginFailedAnotherUserLoggedIn;
                            }
                        }
                        isLoginProcessFinished = true;
                        // Cancelling stops the browser from loading the redirect target, and the
                        // dialog closes with true whatever the outcome.
                        args.Cancel = true;
                        CloseDialogCommand.Execute(true);
                    }
                }
                else
                {
                    var userName = authenticationAdapter.GetAuthenticatedUserName();
                    // The redirect is examined only when nobody is signed in yet; otherwise the
                    // else branch ends the dialog on any navigation.
                    if (string.IsNullOrEmpty(userName))
                    {
                        if (args.NewUrl.StartsWith(authenticationConfiguration.ValidRedirectUriString,
                            StringComparison.OrdinalIgnoreCase))
                        {
                            var queryParams = HttpUtility.ParseQueryString(new Uri(args.NewUrl).Query);
                            var receivedState = queryParams.Get("state");
                            // The state query parameter must equal StateValue exactly, with an
                            // ordinal, case-sensitive comparison. On a mismatch, Authenticate is
                            // never called because of short-circuiting.
                            if (!string.Equals(authenticationConfiguration.StateValue, receivedState) ||
                                !authenticationAdapter.Authenticate(new Uri(args.NewUrl)))
                            {
                                ExtensibilityLoginResult = ExtensibilityResult.HostLoginFailed;
                            }
                            isLoginProcessFinished = true;
                            args.Cancel = true;
                            CloseDialogCommand.Execute(true);
                            // Pushed after closing, even when the login failed.
                            globalEvents.Push(new LoginMessage());
                        }
                    }
                    else
                    {
                        // Any navigation, whatever its URL, is cancelled here, and the dialog
                        // closes with true.
                        messageProvider.ShowInformation(string.Format(Properties.Resources.AlreadyLoggedIn, userName));
                        globalEvents.Push(new AlreadyLoggedInMessage());
                        isLoginProcessFinished = true;
                        args.Cancel = true;
                        CloseDialogCommand.Execute(true);
                    }
                }
            }, () => { CloseDialogCommand.Execute(false); });
        }

        private void UrlChanged(Uri uri)
        {
            // Trace: after GoToLogout, BeforeNavigate clears the flag at the logout URI. The
            // logout page's URL change then sets the flag and navigates to the OAuth URI without
            // showing the browser. The next non-blank URL reveals the browser.
            if (!isLogoutRequestHandled && !uri.AbsoluteUri.Equals(EMPTY_URL, StringComparison.OrdinalIgnoreCase))
            {
                isLogoutRequestHandled = true;
                NavigatingUrl = authenticationConfiguration.OAuthUri;
                return;
            }

            if (!uri.AbsoluteUri.Equals(EMPTY_URL, StringComparison.OrdinalIgnoreCase))
            {
                ShowWebBrowser = true;
            }
        }

        private void UpdateNavigationError()
        {
            var isOnline = internetConnectionAdapter.IsInternetConnected();
            // The offline switch is offered only when there is no connection and offline mode is
            // not already on.
            ShowSwitchOfflineOption = !isOnline && !offlineModeManager.IsOfflineMode();

            NavigatingErrorMessage = isOnline
                ? Properties.Resources.LoginFormNavigatingErrorMessage
                : Properties.Resources.LoginFormNoInternetMessage;
        }

        public ICommand ViewLoadedCommand { get; set; }

        public ICommand BeforeNavigateCommand { get; set; }

        public ICommand UrlChangedCommand { get; set; }

        public IReactiveCommand<object> NewWindowCommand { get; set; }

        public IReactiveCommand<object> LoadFailedCommand { get; set; }

        public IReactiveCommand<object> GoToLogoutCommand { get; set; }

        public IReactiveCommand<object> SwitchToOfflineModeCommand { get; set; }

        public bool ShowLoading
        {
            get => showLoading;

            set => this.RaiseAndSetIfChanged(ref showLoading, value);
        }

        public string NavigatingErrorMessage
        {
            get => navigatingErrorMessage;

            set => this.RaiseAndSetIfChanged(ref navigatingErrorMessage, value);
        }

        public bool ShowWebBrowser
        {
            get => showWebBrowser;

            set => this.RaiseAndSetIfChanged(ref showWebBrowser, value);
        }

        public bool HasNavigatingError
        {
            get => hasNavigatingError;

            set => this.RaiseAndSetIfChanged(ref hasNavigatingError, value);
        }

        public Uri NavigatingUrl
        {
            get => navigatingUrl;

            set => this.RaiseAndSetIfChanged(ref navigatingUrl, value);
        }

        public string Title
        {
            get => title;

            set => this.RaiseAndSetIfChanged(ref title, value);
        }

        /// <summary>
        /// A plain property that raises no change notification, unlike the bound properties around
        /// it.
        /// </summary>
        public ExtensibilityResult ExtensibilityLoginResult { get; set; }

        public string OAuthUrl
        {
            get => oAuthUrl;

            set => this.RaiseAndSetIfChanged(ref oAuthUrl, value);
        }

        public bool ShowSwitchOfflineOption
        {
            get => showSwitchOfflineOption;

            set => this.RaiseAndSetIfChanged(ref showSwitchOfflineOption, value);
        }
    }
}

/*
 * Runs a login dialog around an embedded web browser. On load it picks an authentication
 * configuration, using the client-id variant when SetApiInfo supplied both values, and points the
 * browser at the logout URI. Once that page loads, Navigated sends the browser on to the OAuth
 * URI. Navigating watches for the redirect URI, finishes the login in either third-party or
 * standard mode, cancels that navigation and closes the dialog. ShowWebBrowser and
 * HasNavigatingError are set by Navigated and feed the derived ShowLoading and
 * NavigatingErrorMessage properties.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using mshtml;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.COM;
using ZentaNor.Client.Presentation.Properties;
using ReactiveUI;
using UserInfo = ZentaNor.Client.Common.Contracts.Models.UserInfo;
using IEventStream = ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream;

namespace ZentaNor.Client.Presentation.ViewModels
{
    [Obsolete("Should be remove during .NET web browser dependency elimination.")]
    public class EmbeddedNetWebBrowserLoginFormViewModel : DialogReactiveObject
    {
        /// <summary>
        /// Prefix of the document URL when the browser shows its built-in error page; Navigated
        /// compares it ignoring case.
        /// </summary>
        private const string ERROR_URL = "res://ieframe.dll/";

        private readonly IExceptionLogger exceptionLogger;
        private readonly IAuthenticationAdapter authenticationAdapter;
        private readonly IMessageProvider messageProvider;
        private readonly IEventStream globalEvents;
        private readonly IInternetConnectionAdapter InternetConnectionAdapter;
        private readonly ObservableAsPropertyHelper<bool> showLoadingPropertyHelper;
        private readonly ObservableAsPropertyHelper<string> navigatingErrorMessagePropertyHelper;
        /// <summary>
        /// A blank page counts as no content: it neither triggers the step from logout to OAuth nor
        /// reveals the browser.
        /// </summary>
        private const string EMPTY_URL = "about:blank";
        private const string USERNAME_ELEMENT_NAME = "username";
        private const string VALUE_FIELD = "value";
        private const char HOST_NAME_DELIMITER = '-';
        private AuthenticationConfiguration authenticationConfiguration;
        private Uri navigatingUrl;
        private bool showWebBrowser;
        private bool hasNavigatingError;
        private string title;
        /// <summary>
        /// Reset to false when the logout URI starts loading and set to true once Navigated moves
        /// on to the OAuth URI, so that step happens once per logout load.
        /// </summary>
        private bool isLogoutRequestHandled;
        /// <summary>
        /// Set before the redirect navigation is cancelled, so a later error page does not raise
        /// HasNavigatingError after the flow has ended.
        /// </summary>
        private bool isLoginProcessFinished;
        /// <summary>
        /// When both this and apiClientSecret are non-blank, the dialog runs in third-party mode
        /// (see Has3DPartyHostInfo).
        /// </summary>
        private string apiClientId;
        private string apiClientSecret;

        public EmbeddedNetWebBrowserLoginFormViewModel(
            IExceptionLogger exceptionLogger, IAuthenticationAdapter adapter, IMessageProvider messageProvider,
            IEventStream globalEvents,
            IInternetConnectionAdapter InternetConnectionAdapter)
        {
            this.exceptionLogger = exceptionLogger;
            this.authenticationAdapter = adapter;
            this.messageProvider = messageProvider;
            this.globalEvents = globalEvents;
            this.InternetConnectionAdapter = InternetConnectionAdapter;
            // The lambdas cast their parameters, so the view must pass NavigatingCancelEventArgs
            // and WebBrowser; any other type throws InvalidCastException.
            this.ViewLoadedCommand = ReactiveCommandHelper.CreateSyncCommand(_ => Loaded());
            this.NavigatingCommand = ReactiveCommandHelper.CreateSyncCommand(cancelEventArgs => this.Navigating((NavigatingCancelEventArgs)cancelEventArgs));
            this.NavigatedCommand = ReactiveCommandHelper.CreateSyncCommand(browser => this.Navigated((WebBrowser)browser));
            // Stays Cancel if the dialog closes before any branch in Navigating sets a result.
            this.ExtensibilityLoginResult = ExtensibilityResult.Cancel;

            // ShowLoading is true only while the browser is hidden and there is no error; for
            // example, false and false gives true, and a navigation error gives false.
            this.showLoadingPropertyHelper = this.WhenAny(x => x.ShowWebBrowser, x => x.HasNavigatingError, (showbrowser, hasNavError) => !showbrowser.Value && !hasNavError.Value)
                .ToProperty(this, x => x.ShowLoading, false, RxApp.MainThreadScheduler);
            // The message is computed only when HasNavigatingError turns true, so connectivity is
            // checked at that moment; until then the value is null.
            this.navigatingErrorMessagePropertyHelper = this.WhenAnyValue(x => x.HasNavigatingError).Where(hasError => hasError)
                .Select(_ => this.DetermineNavigationError()).ToProperty(this, x => x.NavigatingErrorMessage, null, RxApp.MainThreadScheduler);
            // Gives the field a value before Loaded runs; Loaded may replace it with the client-id
            // variant.
            this.authenticationConfiguration = adapter.GetAuthenticationConfiguration();
        }

        /// <summary>
        /// Must be called before the view loads, because Loaded reads these values to choose the
        /// configuration.
        /// </summary>
        public void SetApiInfo(string clientId, string clientSecret)
        {
            this.apiClientId = clientId;
            this.apiClientSecret = clientSecret;
        }

        private bool Has3DPartyHostInfo()
        {
            return !string.IsNullOrWhiteSpace(this.apiClientId) && !string.IsNullOrWhiteSpace(this.apiClientSecret);
        }

        private void Loaded()
        {
            // The second delegate passed to Process closes the dialog with a false result.
            this.exceptionLogger.Process(() =>
            {
                this.authenticationConfiguration =
                    this.Has3DPartyHostInfo() ? this.authenticationAdapter.GetAuthenticationConfiguration(this.apiClientId) :
                        this.authenticationAdapter.GetAuthenticationConfiguration();
                // Clearing the URL first means assigning LogoutUri still raises a change when the
                // URL equals the previous one, because RaiseAndSetIfChanged ignores equal values.
                this.NavigatingUrl = null;
                this.isLoginProcessFinished = false;
                this.HasNavigatingError = false;
                this.ShowWebBrowser = false;
                this.NavigatingUrl = this.authenticationConfiguration.LogoutUri;
            }, () => { this.CloseDialogCommand.Execute(false); });
        }

        private void Navigating(NavigatingCancelEventArgs args)
        {
            this.exceptionLogger.Process(() =>
            {
                // A navigation to the logout URI restarts the two-step sequence, so its completion
                // in Navigated triggers the OAuth navigation.
                if (args.Uri.AbsoluteUri.Equals(this.authenticationConfiguration.LogoutUri.AbsoluteUri, StringComparison.OrdinalIgnoreCase))
                {
                    this.isLogoutRequestHandled = false;
                    return;
                }

                if (this.Has3DPartyHostInfo())
                {
                    // A prefix match lets the redirect carry any query string, which is then
                    // handed to the adapter.
                    if (args.Uri.AbsoluteUri.StartsWith(this.authenticationConfiguration.ValidRedirectUriString, StringComparison.OrdinalIgnoreCase))
                    {
                        UserInfo userInfo = this.authenticationAdapter.GetAuthenticatedUserInfo();
                        // No authenticated user in the client yields NewUser without asking the
                        // API.
                        if (userInfo is null)
                        {
                            this.ExtensibilityLoginResult = ExtensibilityResult.NewUser;
                        }
                        else
                        {
                            Rest.Client.DTO.NdUserInfo ndUserInfo = null;
                            // A failure here is logged and treated like a null result, so the flow
                            // ends with Failure instead of going through the Process fallback.
                            try
                            {
                                ndUserInfo = this.authenticationAdapter.GetUserInfo(args.Uri, this.apiClientId, this.apiClientSecret);
                            }
                            catch (Exception e)
                            {
                                this.exceptionLogger.Log(e, true, false);
                            }

                            if (ndUserInfo is null)
                            {
                                this.ExtensibilityLoginResult = ExtensibilityResult.Failure;
                            }
                            else
                            {
                                // Matching ids save the access token and give Success; different
                                // ids give NewServiceAccount and no token is saved.
                                if (userInfo.Id.Equals(ndUserInfo.Id))
                                {
                                    this.authenticationAdapter.SaveAccessToken(args.Uri, this.apiClientId, this.apiClientSecret);
                                    this.ExtensibilityLoginResult = ExtensibilityResult.Success;
                                }
                                else
                                {
                                    this.ExtensibilityLoginResult = ExtensibilityResult.NewServiceAccount;
                                }
                            }
                        }

                        // Cancelling keeps the browser from loading the redirect target; the
                        // dialog closes with true whatever result was set above.
                        this.isLoginProcessFinished = true;
                        args.Cancel = true;
                        this.CloseDialogCommand.Execute(true);
                    }
                }
                else
                {
                    // Standard mode: the outcome depends on whether a user is already logged in.
                    var userName = this.authenticationAdapter.GetAuthenticatedUserName();
                    if (string.IsNullOrEmpty(userName))
                    {
                        if (args.Uri.AbsoluteUri.StartsWith(this.authenticationConfiguration.ValidRedirectUriString, StringComparison.OrdinalIgnoreCase))
                        {
                            var query = System.Web.HttpUtility.ParseQueryString(args.Uri.Query);
                            string state = query.Get("state");

                            // The state query value must equal the configured StateValue exactly;
                            // a mismatch short-circuits, so Authenticate is not called.
                            if (!string.Equals(this.authenticationConfiguration.StateValue, state)
                                || !this.authenticationAdapter.Authenticate(args.Uri))
                            {
                                this.ExtensibilityLoginResult = ExtensibilityResult.Failure;
                            }

                            this.isLoginProcessFinished = true;
                            args.Cancel = true;
                            this.CloseDialogCommand.Execute(true);

                            // LoginMessage is pushed whether or not authentication succeeded.
                            this.globalEvents.Push(new LoginMessage());

                            return;
                        }
                    }
                    else
                    {
                        // With a user already logged in, the first navigation other than the
                        // logout URI shows a notice and closes the dialog.
                        this.messageProvider.ShowInformation(string.Format(Resources.AlreadyLoggedIn, userName), false);
                        this.globalEvents.Push(new AlreadyLoggedInMessage());

                        this.isLoginProcessFinished = true;
                        args.Cancel = true;
                        this.CloseDialogCommand.Execute(true);
                    }
                }
            }, () => { this.CloseDialogCommand.Execute(false); });
        }

        private void Navigated(WebBrowser browser)
        {
            // The browser's own error page hides the browser and, unless login already finished,
            // sets the error flag.
            if (Common.Contracts.IfNotNullExtension.NullCheck(browser.Document as HTMLDocument, d => d.url.StartsWith(ERROR_URL, StringComparison.OrdinalIgnoreCase)))
            {
                this.ShowWebBrowser = false;

                if (!this.isLoginProcessFinished)
                {
                    this.HasNavigatingError = true;
                }
            }
            else
            {
                // The first page that is not blank after a logout load triggers the OAuth
                // navigation; returning keeps the logout page hidden.
                if (!this.isLogoutRequestHandled)
                {
                    if (!(browser.Source?.AbsoluteUri.Equals(EMPTY_URL, StringComparison.OrdinalIgnoreCase) ?? false))
                    {
                        this.isLogoutRequestHandled = true;
                        this.NavigatingUrl = this.authenticationConfiguration.OAuthUri;
                        return;
                    }
                }

                // Any other page that is not blank, such as the OAuth form, becomes visible.
                if (!(browser.Source?.AbsoluteUri.Equals(EMPTY_URL, StringComparison.OrdinalIgnoreCase) ?? false))
                {
                    this.ShowWebBrowser = true;
                }
            }
        }

        private string DetermineNavigationError()
        {
            // Separates a missing internet connection from other navigation failures, so the user
            // sees the matching message.
            return this.InternetConnectionAdapter.IsInternetConnected() ? Resources.LoginFormNavigatingErrorMessage : Resources.LoginFormNoInternetMessage;
        }

        public ICommand ViewLoadedCommand { get; set; }
        public ICommand NavigatingCommand { get; set; }
        public ICommand NavigatedCommand { get; set; }
        public bool ShowLoading => this.showLoadingPropertyHelper.Value;
        public string NavigatingErrorMessage => this.navigatingErrorMessagePropertyHelper.Value;

        public bool ShowWebBrowser
        {
            get => this.showWebBrowser;
            // RaiseAndSetIfChanged raises notification only when the value actually changes, which
            // drives the ShowLoading helper.
            set => this.RaiseAndSetIfChanged(ref this.showWebBrowser, value);
        }

        public bool HasNavigatingError
        {
            get => this.hasNavigatingError;
            set => this.RaiseAndSetIfChanged(ref this.hasNavigatingError, value);
        }

        public Uri NavigatingUrl
        {
            get => this.navigatingUrl;
            set => this.RaiseAndSetIfChanged(ref this.navigatingUrl, value);
        }

        public string Title
        {
            get => this.title;
            set => this.RaiseAndSetIfChanged(ref this.title, value);
        }

        /// <summary>
        /// Plain property without change notification; callers read it after the dialog closes.
        /// </summary>
        public ExtensibilityResult ExtensibilityLoginResult { get; set; }
    }
}

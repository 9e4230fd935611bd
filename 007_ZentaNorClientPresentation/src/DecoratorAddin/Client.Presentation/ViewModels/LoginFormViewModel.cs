/*
 * Drives an embedded browser through an OAuth login dialog and reports the outcome in
 * ExtensibilityLoginResult. The constructor reads the authentication configuration to set
 * OAuthUrl; Loaded reads it again, using the client id when SetApiInfo has supplied both an id and
 * a secret. The view forwards browser events through commands. BeforeNavigate watches for the
 * logout URL and for redirects to the configured redirect prefix, finishes the login and closes
 * the dialog. UrlChanged sends the browser to the OAuth URI after a logout or otherwise reveals
 * it, load failures raise HasNavigatingError, and ShowLoading and NavigatingErrorMessage are
 * derived from these flags.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Web;
using System.Windows.Input;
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
using EO.WebBrowser;
using EO.WebBrowser.DOM;

namespace ZentaNor.Client.Presentation.ViewModels
{

	/// <summary>
	/// LoginFormViewModel
	/// </summary>
	public class LoginFormViewModel : DialogReactiveObject
	{
		private readonly IExceptionLogger exceptionLogger;
		private readonly IAuthenticationAdapter authenticationAdapter;
		private readonly IMessageProvider messageProvider;
		private readonly IEventStream globalEvents;
		private readonly IInternetConnectionAdapter InternetConnectionAdapter;
		private readonly IProcessesHelper processesHelper;

		private const string ERROR_URL = "res://ieframe.dll/";
		/// <summary>
		/// UrlChanged ignores this address, so a blank page neither triggers the OAuth redirect nor
		/// reveals the browser.
		/// </summary>
		private const string EMPTY_URL = "about:blank";

		private const string USERNAME_ELEMENT_NAME = "username";
		private const string VALUE_FIELD = "value";

		private const char HOST_NAME_DELIMITER = '-';

		/// <summary>
		/// OnLoadFailed ignores failures with this code; all other codes hide the browser.
		/// </summary>
		private const int NAVIGATION_ABORTED_ERROR_CODE = -3;

		private AuthenticationConfiguration authenticationConfiguration;
		private Uri navigatingUrl;
		private bool showLoading;
		private bool showWebBrowser;
		private bool hasNavigatingError;
		private string navigatingErrorMessage;
		private string title;
		/// <summary>
		/// Starts false and is reset when BeforeNavigate sees the logout URL; the next non-blank
		/// URL change sets it and redirects to the OAuth URI exactly once.
		/// </summary>
		private bool isLogoutRequestHandled;
		/// <summary>
		/// Set once BeforeNavigate has handled the redirect or an already-logged-in user, which
		/// stops later load failures from raising HasNavigatingError. Loaded and GoToLogout reset
		/// it.
		/// </summary>
		private bool isLoginProcessFinished;
		/// <summary>
		/// When both client id and secret are non-blank, Loaded and BeforeNavigate take the
		/// multi-domain path.
		/// </summary>
		private string apiClientId;
		private string apiClientSecret;
		private string oAuthUrl;

		/// <summary>
		/// Gets or sets the View Loaded Command
		/// </summary>
		public ICommand ViewLoadedCommand { get; set; }

		/// <summary>
		/// Gets or sets the Before Navigation Command
		/// </summary>
		public ICommand BeforeNavigateCommand { get; set; }

		/// <summary>
		/// Gets or sets the Url Changed Command.
		/// </summary>
		public ICommand UrlChangedCommand { get; set; }

		/// <summary>
		/// Gets or sets the new window Command.
		/// </summary>
		public IReactiveCommand<object> NewWindowCommand { get; set; }

		/// <summary>
		/// Gets or sets the load failed Command.
		/// </summary>
		public IReactiveCommand<object> LoadFailedCommand { get; set; }

		/// <summary>
		/// Gets or sets the Go to log out Command.
		/// </summary>
		public IReactiveCommand<object> GoToLogoutCommand { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether loading indicator should be shown.
		/// </summary>
		public bool ShowLoading
		{
			get { return showLoading; }
			set { this.RaiseAndSetIfChanged(ref showLoading, value); }
		}

		/// <summary>
		/// Gets or sets the navigating error message.
		/// </summary>
		public string NavigatingErrorMessage
		{
			get { return navigatingErrorMessage; }
			set { this.RaiseAndSetIfChanged(ref navigatingErrorMessage, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether web browser should be shown.
		/// </summary>
		public bool ShowWebBrowser
		{
			get { return showWebBrowser; }
			set { this.RaiseAndSetIfChanged(ref showWebBrowser, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether has navigating error.
		/// </summary>
		public bool HasNavigatingError
		{
			get { return hasNavigatingError; }
			set { this.RaiseAndSetIfChanged(ref hasNavigatingError, value); }
		}

		/// <summary>
		/// Gets or sets the navigating URL.
		/// </summary>
		public Uri NavigatingUrl
		{
			get { return navigatingUrl; }
			set { this.RaiseAndSetIfChanged(ref navigatingUrl, value); }
		}

		/// <summary>
		/// Gets or sets login form Title
		/// </summary>
		public string Title
		{
			get { return title; }
			set { this.RaiseAndSetIfChanged(ref title, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the login result is success
		/// </summary>
		public ExtensibilityResult ExtensibilityLoginResult { get; set; }

		/// <summary>
		/// Gets or sets the OAuth url.
		/// </summary>
		public string OAuthUrl
		{
			get { return oAuthUrl; }
			set { this.RaiseAndSetIfChanged(ref oAuthUrl, value); }
		}

		public LoginFormViewModel(
			IExceptionLogger exceptionLogger,
			IAuthenticationAdapter adapter,
			IMessageProvider messageProvider,
			IEventStream globalEvents,
			IInternetConnectionAdapter InternetConnectionAdapter,
			IProcessesHelper processesHelper)
		{
			this.exceptionLogger = exceptionLogger;
			this.authenticationAdapter = adapter;
			this.messageProvider = messageProvider;
			this.globalEvents = globalEvents;
			this.InternetConnectionAdapter = InternetConnectionAdapter;
			this.processesHelper = processesHelper;

			this.ViewLoadedCommand = ReactiveCommandHelper.CreateSyncCommand(_ => { this.Loaded(); })
				.DisposeWith(this);

			this.GoToLogoutCommand = ReactiveCommand
				.Create()
				.DisposeWith(this);

			this.GoToLogoutCommand
				.SubscribeUISafe(_ => this.GoToLogout(), exceptionLogger)
				.DisposeWith(this);

			// The view has to pass a BeforeNavigateEventArgsWrapper, because the parameter is cast
			// directly.
			this.BeforeNavigateCommand = ReactiveCommandHelper.CreateSyncCommand(cancelEventArgs => { this.BeforeNavigate((BeforeNavigateEventArgsWrapper)cancelEventArgs); })
				.DisposeWith(this);

			this.UrlChangedCommand = ReactiveCommandHelper.CreateSyncCommand(uri => { this.UrlChanged((Uri)uri); })
				.DisposeWith(this);

			this.NewWindowCommand = ReactiveCommand
				.Create()
				.DisposeWith(this);

			// The parameter is cast with 'as', so anything that is not a NewWindowEventArgs
			// arrives as null and is ignored by OpenUrlInNewWindow.
			this.NewWindowCommand
				.SubscribeSafe(args => this.OpenUrlInNewWindow(args as NewWindowEventArgs), exceptionLogger)
				.DisposeWith(this);

			this.LoadFailedCommand =
				ReactiveCommand
				.Create()
				.DisposeWith(this);

			this.LoadFailedCommand
				.SubscribeSafe(args => this.OnLoadFailed(args as LoadFailedEventArgs), exceptionLogger)
				.DisposeWith(this);

			ExtensibilityLoginResult = ExtensibilityResult.Fail;

			// The spinner shows only while neither the browser nor an error is visible. Loaded
			// sets both flags false, which shows the spinner; a later UrlChanged reveals the
			// browser and hides it.
			this.WhenAny(
						x => x.ShowWebBrowser,
						x => x.HasNavigatingError,
						(showbrowser, hasNavError) => !showbrowser.Value && !hasNavError.Value)
				.SubscribeSafe(value => { this.ShowLoading = value; }, exceptionLogger);

			// The message is computed only when HasNavigatingError turns true, using the
			// connectivity at that moment.
			this
				.WhenAnyValue(x => x.HasNavigatingError)
				.Where(hasError => hasError)
				.Select(_ => this.DetermineNavigationError())
				.SubscribeUISafe(value => { this.NavigatingErrorMessage = value; }, exceptionLogger);

			// Read here so OAuthUrl is set before the view loads; Loaded may replace it with a
			// client-specific configuration.
			this.authenticationConfiguration = adapter.GetAuthenticationConfiguration();
			this.OAuthUrl = this.authenticationConfiguration.OAuthUri.ToString();
		}

		private void OnLoadFailed(LoadFailedEventArgs args)
		{
			if ((int)args.ErrorCode != NAVIGATION_ABORTED_ERROR_CODE)
			{
				this.ShowWebBrowser = false;
				// Once login has finished, a failure only hides the browser and does not raise the
				// error view.
				if (!this.isLoginProcessFinished)
				{
					this.HasNavigatingError = true;
				}
			}
		}

		private void OpenUrlInNewWindow(NewWindowEventArgs args)
		{
			if (args != null)
			{
				Uri targetUri;
				if (!Uri.TryCreate(args.TargetUrl, UriKind.Absolute, out targetUri)
					|| (targetUri.Scheme != Uri.UriSchemeHttp && targetUri.Scheme != Uri.UriSchemeHttps))
				{
					return;
				}

				var psi = new ProcessStartInfo(args.TargetUrl);
				this.processesHelper.StartProcess(psi);
			}
		}

		/// <summary>
		/// Allows to override the client Id and Secret
		/// </summary>
		public void SetApiInfo(string clientId, string clientSecret)
		{
			this.apiClientId = clientId;
			this.apiClientSecret = clientSecret;
		}

		/// <summary>
		/// Both values must be non-blank; supplying only one falls back to the default
		/// configuration and the single-domain path.
		/// </summary>
		private bool Has3DPartyHostInfo()
		{
			return !string.IsNullOrWhiteSpace(this.apiClientId) && !string.IsNullOrWhiteSpace(this.apiClientSecret);
		}

		/// <summary>
		/// NavigatingUrl is cleared first because RaiseAndSetIfChanged raises only on a change, so
		/// re-assigning an unchanged logout URI would not make the browser navigate again.
		/// </summary>
		private void GoToLogout()
		{
			this.isLoginProcessFinished = false;
			this.HasNavigatingError = false;
			this.ShowWebBrowser = false;
			this.NavigatingUrl = null;
			this.NavigatingUrl = this.authenticationConfiguration.LogoutUri;
		}

		/// <summary>
		/// Reloads the configuration and resets the state flags inside exceptionLogger.Process,
		/// whose second action closes the dialog with false.
		/// </summary>
		private void Loaded()
		{
			this.exceptionLogger.Process(
				() =>
				{
					this.authenticationConfiguration = this.Has3DPartyHostInfo()
						? this.authenticationAdapter.GetAuthenticationConfiguration(this.apiClientId)
						: this.authenticationAdapter.GetAuthenticationConfiguration();
					this.OAuthUrl = this.authenticationConfiguration.OAuthUri.ToString();
					this.isLoginProcessFinished = false;
					this.HasNavigatingError = false;
					this.ShowWebBrowser = false;
				},
				() => this.CloseDialogCommand.Execute(false));
		}

		/// <remarks>
		/// Logout behavior: on --&gt; Set Logout Url --&gt; Check For Authenticated UserName --&gt; Alert Already Logged In<br />
		/// Multidomain Authorization: Check 2 Conditions:<br />
		/// 1. Saved UserId is Logged In --&gt; None (do not proceed) <br />
		/// 2. Return Authorization Code --&gt; Display UserInfo --&gt; Confirm UserId is Logged In
		/// </remarks>
		private void BeforeNavigate(BeforeNavigateEventArgsWrapper args)
		{
			this.exceptionLogger.Process(
				() =>
				{
					// The logout URL is allowed to load; resetting the flag makes the next URL
					// change redirect to the OAuth URI.
					if (args.NewUrl.Equals(this.authenticationConfiguration.LogoutUri.AbsoluteUri, StringComparison.OrdinalIgnoreCase))
					{
						this.isLogoutRequestHandled = false;
						return;
					}

					if (this.Has3DPartyHostInfo())
					{
						// Only URLs starting with the configured redirect prefix are handled here;
						// all other navigations continue.
						if (args.NewUrl.StartsWith(
								this.authenticationConfiguration.ValidRedirectUriString,
								StringComparison.OrdinalIgnoreCase))
						{
							// A null current-user result means the multi-domain login failed, and
							// the code exchange is then skipped.
							var userInfo = this.authenticationAdapter.GetAuthenticatedUserInfo();
							if (userInfo == null)
							{
								this.ExtensibilityLoginResult = ExtensibilityResult.MultiDomainLoginFailed;
							}
							else
							{
								ZentaNor.Rest.Contracts.Models.V1.NdUserInfo userInfoFromGetAuthCode = null;
								try
								{
									// A failing exchange is logged and left as null, which leads
									// to UnkownError below.
									userInfoFromGetAuthCode = this.authenticationAdapter.GetUserInfo(new Uri(args.NewUrl), this.apiClientId, this.apiClientSecret);
								}
								catch (Exception exc)
								{
									this.exceptionLogger.Log(exc);
								}

								if (userInfoFromGetAuthCode == null)
								{
									this.ExtensibilityLoginResult = ExtensibilityResult.UnkownError;
								}
								else if (userInfo.Id.Equals(userInfoFromGetAuthCode.Id))
								{
									this.authenticationAdapter.SaveAccessToken(new Uri(args.NewUrl), this.apiClientId, this.apiClientSecret);
									this.ExtensibilityLoginResult = ExtensibilityResult.Success;
								}
								else
								{
									this.ExtensibilityLoginResult = ExtensibilityResult.DuplicateMultiDomainLogin;
								}
							}
							// Every outcome on this path cancels the redirect's navigation and
							// closes the dialog with true, leaving the detail in
							// ExtensibilityLoginResult.
							this.isLoginProcessFinished = true;

							//Cancels the navigation
							args.Cancel = true;
							this.CloseDialogCommand.Execute(true);
						}
					}
					else
					{
						// A non-empty user name means someone is already logged in, so the
						// redirect check is skipped and the dialog closes with an information
						// message.
						var key = this.authenticationAdapter.GetAuthenticatedUserName();
						if (string.IsNullOrEmpty(key))
						{
							if (args.NewUrl.StartsWith(
									this.authenticationConfiguration.ValidRedirectUriString,
									StringComparison.OrdinalIgnoreCase))
							{
								// The state query value must equal the configured StateValue;
								// because the || short-circuits, Authenticate is not called when
								// the state does not match.
								var stateValue = HttpUtility.ParseQueryString(new Uri(args.NewUrl).Query).Get("state");
								if (!string.Equals(this.authenticationConfiguration.StateValue, stateValue) || !this.authenticationAdapter.Authenticate(new Uri(args.NewUrl)))
								{
									this.ExtensibilityLoginResult = ExtensibilityResult.UnkownError;
								}
								this.isLoginProcessFinished = true;

								//Cancels the navigation
								args.Cancel = true;
								this.CloseDialogCommand.Execute(true);
								// LoginMessage is pushed after the dialog closes, whether or not
								// authentication succeeded.
								this.globalEvents.Push(new LoginMessage());
							}
						}
						else
						{
							this.messageProvider.ShowInformation(string.Format(Resources.AlreadyLoggedIn, key));
							this.globalEvents.Push(new AlreadyLoggedInMessage());
							this.isLoginProcessFinished = true;

							//Cancels the navigation
							args.Cancel = true;
							this.CloseDialogCommand.Execute(true);
						}
					}
				},
				() => this.CloseDialogCommand.Execute(false));
		}

		/// <summary>
		/// SSO logout
		/// </summary>
		/// <param name="uri">URI used to log out</param>
		private void UrlChanged(Uri uri)
		{
			// A non-blank URL sends the browser to the OAuth URI once after a logout reset; later
			// non-blank URLs reveal the browser, and the blank page does neither.
			if (!this.isLogoutRequestHandled && !uri.AbsoluteUri.Equals(EMPTY_URL, StringComparison.OrdinalIgnoreCase))
			{
				this.isLogoutRequestHandled = true;
				this.NavigatingUrl = this.authenticationConfiguration.OAuthUri;
			}
			else if (!uri.AbsoluteUri.Equals(EMPTY_URL, StringComparison.OrdinalIgnoreCase))
			{
				ShowWebBrowser = true;
			}
		}
		/// <summary>
		/// Chooses between the general navigation error and the no-internet message according to
		/// the adapter's connectivity check.
		/// </summary>
		private string DetermineNavigationError()
		{
			return InternetConnectionAdapter.IsInternetConnected()
				? Resources.LoginFormNavigatingErrorMessage
				: Resources.LoginFormNoInternetMessage;
		}
	}
}

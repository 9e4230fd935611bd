/*
 * Tracks one extensibility client's login session against the host's authentication adapter and
 * reports login and logout outcomes to that client. The constructor subscribes to four streams:
 * login and logout messages filtered by the session client id, and error and relogin requests
 * filtered by a per-instance id. Each subscription is tied to this object with DisposeWith. The
 * Login overloads record the credentials and parent window, then run ProcessLogin on a background
 * task. ProcessLogin first checks or refreshes tokens through oAuthLocker keyed by the client id,
 * and starts the login provider only when that fails. Outcomes reach callers through LoginResult
 * (read via CheckResult) and through LoginResultEvent; a concurrent dictionary gives each instance
 * a key-value store.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.Presentation;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.Rest.Infrastructure.Interfaces;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using ClientContext = ZentaNor.Client.Common.Contracts.Infrastructure.ClientContext;

namespace ZentaNor.Client.Extensibility
{
    public class AuthorizationContextProxy :
        ErrorNotificationBase, IAuthorizationContextProxy, IDisposable, IHierarchicalDisposable
    {
        private readonly IExtensibilityDialogFactory dialogFactory;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IRequestLoginProvider loginProvider;
        private readonly IAuthenticationAdapter authenticationAdapter;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly AsyncEventHelper asyncEventHelper;
        private readonly IHostSettingsProvider hostSettingsProvider;
        private readonly IOAuthLocker oAuthLocker;
        /// <summary>
        /// A fresh GUID per instance, never reassigned. The extensibility event filters compare
        /// against it, so one proxy does not react to messages aimed at another.
        /// </summary>
        private readonly string extensibilityInstanceId;
        /// <summary>
        /// The parent window handle from the last Login or SaveExtensibilityHwnd call. Relogin
        /// requests reuse it as the dialog owner; null means no owner was given.
        /// </summary>
        private IntPtr? lastParentWindowHandle;

        /// <summary>
        /// Per-instance values from SetValue and GetValue. It is concurrent because callers and
        /// background login tasks may reach it from different threads.
        /// </summary>
        private ConcurrentDictionary<string, object> localStorage;

        public AuthorizationContextProxy(
            IExtensibilityDialogFactory dialogFactory,
            IEchoingServiceAdapter echoingServiceAdapter,
            IExceptionLogger exceptionLogger,
            IRequestLoginProvider loginProvider,
            IAuthenticationAdapter authenticationAdapter,
            IEventStream globalEvents,
            IExtensibilityEventStream extensibilityEvents,
            ITaskFactoryHelper taskFactoryHelper,
            AsyncEventHelper asyncEventHelper,
            IHostSettingsProvider hostSettingsProvider,
            IOfflineModeManager offlineModeManager,
            IMessageProvider messageProvider,
            IInternetConnectionAdapter internetConnectionAdapter,
            IOAuthLocker oAuthLocker)
            : base(messageProvider, internetConnectionAdapter)
        {
            // Assigned before the subscriptions below, whose filters capture this value.
            extensibilityInstanceId = Guid.NewGuid().ToString();
            EchoingServiceAdapter = echoingServiceAdapter;
            this.exceptionLogger = exceptionLogger;
            this.loginProvider = loginProvider;
            this.dialogFactory = dialogFactory;
            this.authenticationAdapter = authenticationAdapter;
            this.taskFactoryHelper = taskFactoryHelper;
            this.asyncEventHelper = asyncEventHelper;
            this.hostSettingsProvider = hostSettingsProvider;
            this.oAuthLocker = oAuthLocker;

            // Created before the subscriptions, which register themselves with this object through
            // DisposeWith; Dispose later releases this container.
            ResourcesToRelease = new ResourceContainer();

            // SessionClientId is read when each message arrives, not at subscription time.
            // Messages for an id set later by Login or SetAuthorizationData therefore still match;
            // while no id is set, only messages with a null ClientId match.
            globalEvents.Of<ExtensibilityLoginMessage>()
                .Where(i => i.ClientId == SessionClientId)
                .SubscribeSafe(i =>
                    {
                        RaiseLoginEvent(GetSupportedExtensibilityResult(i.Result), i.RaiseEvent);
                    }, exceptionLogger, null)
                .DisposeWith(this);

            // RenviDex-wide logout messages pass whatever their client id. That same flag tells
            // RaiseLogoutEvent to remove this client's access tokens.
            globalEvents.Of<LogoutMessage>()
                .Where(i => i.ClientId == SessionClientId || i.IsRenviDexMessage())
                .SubscribeSafe(i =>
                    {
                        RaiseLogoutEvent(i.IsRenviDexMessage());
                    }, exceptionLogger, null)
                .DisposeWith(this);

            extensibilityEvents.Of<ExtensibilityErrorNotificationOrConnectionIssueMessage>()
                .Where(x => x.ExtensibilityId == extensibilityInstanceId)
                .SubscribeSafe(OnErrorNotification, exceptionLogger, null)
                .DisposeWith(this);

            // Relogin requests from extensibility code addressed to this instance; they are
            // answered through the message's SetAuthenticationResult.
            extensibilityEvents.Of<ExtensibilityLoginRequireMessage>()
                .Where(x => x.ExtensibilityInstanceId == extensibilityInstanceId)
                .SubscribeSafe(DoReloginForExtensibility, exceptionLogger, null)
                .DisposeWith(this);

            localStorage = new ConcurrentDictionary<string, object>();
        }

        #region Delegates EventHandlers

        public event LoginResultEventHandler LoginResultEvent;

        public event LogoutEventHandler LogoutEvent;
        #endregion

        #region Protected (Virtual) properties

        /// <summary>
        /// Property reference to the element which is used to communicate with client API
        /// </summary>
        protected IEchoingServiceAdapter EchoingServiceAdapter { get; private set; }

        /// <summary>
        /// Gets or sets the session login title.
        /// </summary>
        /// <value>The session login title.</value>
        protected string SessionLoginTitle { get; set; }

        /// <summary>
        /// Login status
        /// </summary>
        protected ILoginResult LoginResult { get; set; }

        /// <summary>
        /// Indicates that user choose 'Offline mode' for authentication.
        /// User must be relogin after some period.
        /// </summary>
        protected bool IsOffline { get; set; }

        #endregion

        #region IAuthorizationContextProxy properties

        /// <summary>
        /// Exposes the handle stored by SaveExtensibilityHwnd; null until a handle has been saved.
        /// </summary>
        public IntPtr? LastExtensibilityHwnd
        {
            get
            {
                return lastParentWindowHandle;
            }
        }

        public string CurrentHostName
        {
            get
            {
                return EchoingServiceAdapter.GetHostName();
            }
        }

        /// <summary>
        /// Gets the renvidex user login.
        /// </summary>
        /// <value>The renvidex user.</value>
        public string RenviDexUser
        {
            get
            {
                return authenticationAdapter.GetAuthenticatedUserName();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is authenticated.
        /// </summary>
        /// <value><c>true</c> if this instance is authenticated; otherwise, <c>false</c>.</value>
        public bool IsAuthenticated
        {
            get
            {
                // An empty or null client id short-circuits to false without asking the adapter.
                return !string.IsNullOrEmpty(SessionClientId) && authenticationAdapter.IsClientAuthenticated(SessionClientId);
            }
        }

        /// <summary>
        /// Gets or sets the session client id.
        /// </summary>
        /// <value>The session client id.</value>
        public string SessionClientId { get; protected set; }

        /// <summary>
        /// Gets or sets the session client secret.
        /// </summary>
        /// <value>The session client secret.</value>
        public string SessionClientSecret { get; protected set; }

        /// <summary>
        /// Gets the add in instance id.
        /// </summary>
        /// <value>The add in instance id.</value>
        public string ExtensibilityInstanceId
        {
            get
            {
                return extensibilityInstanceId;
            }
        }

        public IResourceContainer ResourcesToRelease { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Answers a relogin request using the stored credentials and the last saved window handle.
        /// The login itself runs on a background task, so the answer is set later.
        /// </summary>
        private void DoReloginForExtensibility(ExtensibilityLoginRequireMessage message)
        {
            if (IsOffline)
            {
                // In offline mode the request is refused at once and no login is attempted.
                message.SetAuthenticationResult(false);

                return;
            }

            Action doLogin = () =>
            {
                // Without stored credentials the task returns without calling
                // SetAuthenticationResult on the message.
                if (string.IsNullOrEmpty(SessionClientId) || string.IsNullOrEmpty(SessionClientSecret))
                {
                    return;
                }

                // The bool from ProcessLogin becomes IsOffline, and its negation is the answer.
                // Example: tokens still valid, so ProcessLogin returns false, IsOffline becomes
                // false and the message gets true.
                IsOffline = ProcessLogin(LastExtensibilityHwnd, raiseEvent: true);
                message.SetAuthenticationResult(!IsOffline);
            };

            // Any exception answers the request with false, is logged, and is reported to
            // listeners as AccountError.
            Action<Exception> onExceptionCallback = ex =>
            {
                message.SetAuthenticationResult(false);

                exceptionLogger.Log(ex, true, false);
                RaiseLoginEvent(ExtensibilityResult.AccountError);
            };

            taskFactoryHelper.StartNew(doLogin, onExceptionCallback);
        }

        public void SaveExtensibilityHwnd(IntPtr? handler)
        {
            lastParentWindowHandle = handler;
        }

        public void SetValue(string key, object value)
        {
            // Last write wins: an existing key is overwritten with the new value. Null values are
            // stored as given.
            localStorage.AddOrUpdate(key, value, (k, i) => value);
        }

        public TType GetValue<TType>(string key)
        {
            object value = null;
            localStorage.TryGetValue(key, out value);

            // A missing key or a stored null yields default(TType). Otherwise the cast must match:
            // a boxed int 5 read as GetValue<long> throws InvalidCastException, because unboxing
            // requires the exact type.
            return value == null ? default(TType) : (TType)value;
        }

        public bool RemoveValue(string key)
        {
            object value;
            // Returns false when the key was not present; the removed value is discarded.
            return localStorage.TryRemove(key, out value);
        }
        #endregion

        #region IAuthorizationContextProxy methods

        /// <summary>
        ///     Authentificates the specified title.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="clientId">The client id.</param>
        /// <param name="clientSecret">The client secret.</param>
        /// <param name="parentWindowHandle">Hwnd for the parent window</param>
        /// <param name="raiseEvent"></param>
        [JournalMethod]
        public void Login([JournalParameter] string title, [JournalParameter(HashParameterValue = true, Name = "client id hash")] string clientId, string clientSecret, [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true)
        {
            // Resets the session before the background work starts. CheckResult then returns a new
            // LoginResult, which RaiseLoginEvent fills in later.
            IsOffline = false;
            LoginResult = new LoginResult();

            SessionClientId = clientId;
            SessionClientSecret = clientSecret;
            SessionLoginTitle = title;

            // Set on the calling thread before StartNew: logical call context data flows to work
            // started afterwards, so the background login carries this instance id.
            CallContext.LogicalSetData("3dPartyInstanceId", ExtensibilityInstanceId);

            SaveExtensibilityHwnd(parentWindowHandle);

            Action doLogin = () =>
            {
                if (string.IsNullOrEmpty(SessionClientId) || string.IsNullOrEmpty(SessionClientSecret))
                {
                    // This overload reports missing credentials as AccountError, still honouring
                    // raiseEvent. The parameterless overload returns silently in the same case.
                    RaiseLoginEvent(ExtensibilityResult.AccountError, raiseEvent);
                    return;
                }

                // The bool result is discarded; the outcome reaches callers through LoginResult
                // and the login events.
                ProcessLogin(parentWindowHandle, raiseEvent);
            };

            Action<Exception> onExceptionCallback = ex =>
            {
                exceptionLogger.Log(ex, true, false);
                RaiseLoginEvent(ExtensibilityResult.AccountError, raiseEvent);
            };

            taskFactoryHelper.StartNew(doLogin, onExceptionCallback);
        }

        /// <summary>
        ///     Force authentication by UI logic
        /// </summary>
        [JournalMethod]
        public Task Login([JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null)
        {
            // Reuses the credentials stored by an earlier Login or SetAuthorizationData call and
            // keeps the existing LoginResult. The returned Task lets callers wait for the attempt.
            IsOffline = false;

            SaveExtensibilityHwnd(parentWindowHandle);

            Action doLogin = () =>
            {
                if (string.IsNullOrEmpty(SessionClientId) || string.IsNullOrEmpty(SessionClientSecret))
                {
                    return;
                }
                else
                {
                    ProcessLogin(parentWindowHandle, raiseEvent: true);
                }
            };

            Action<Exception> onExceptionCallback = ex =>
            {
                exceptionLogger.Log(ex, true, false);
                // Exceptions always raise AccountError here, because this overload has no
                // raiseEvent switch.
                RaiseLoginEvent(ExtensibilityResult.AccountError);
            };

            return taskFactoryHelper.StartNew(doLogin, onExceptionCallback);
        }

        /// <summary>
        /// Checks the result of authentification.
        /// </summary>
        /// <returns>The result of authentification.</returns>
        public ILoginResult CheckResult()
        {
            // Returns the shared object that login events fill in; it is null before the first
            // credentialed Login call.
            return LoginResult;
        }

        /// <summary>
        /// Sets the authorization data.
        /// </summary>
        /// <param name="title">The title of extensibility.</param>
        /// <param name="clientSecret">The client's secret.</param>
        /// <param name="clientId">The client's id.</param>
        public void SetAuthorizationData(string title, string clientSecret, string clientId)
        {
            // Only a change of credentials on an existing session matters. Example: stored id "A"
            // with secret "s", then a call with "A" and "t": the tokens for "A" are removed and a
            // logout is raised. The same id and secret, or no previous id, leave the tokens alone.
            if (!string.IsNullOrWhiteSpace(SessionClientId) && (!string.Equals(SessionClientId, clientId) || !string.Equals(SessionClientSecret, clientSecret)))
            {
                authenticationAdapter.RemoveAccessTokens(SessionClientId);
                RaiseLogoutEvent(false);
            }

            // Assigned after the cleanup above, so RemoveAccessTokens and RaiseLogoutEvent still
            // act on the old client id.
            SessionLoginTitle = title;
            SessionClientSecret = clientSecret;
            SessionClientId = clientId;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Gets supported extensibility result for current RenviDex instance.
        /// </summary>
        protected virtual ExtensibilityResult GetSupportedExtensibilityResult(ExtensibilityResult extensibilityResult)
        {
            // Virtual so a derived proxy can map the result differently; by default it is filtered
            // against a new SupportedFeaturesInfo.
            return extensibilityResult.GetSupportedResult(new SupportedFeaturesInfo());
        }

        /// <summary>
        /// Proceses the login.
        /// </summary>
        protected ILoginResult ProcessLogin(IntPtr? parentWindowHandle)
        {
            // A synchronous variant that returns LoginResult instead of a bool. The title is saved
            // for the client id before any token check.
            EchoingServiceAdapter.SaveExtensibilityTitle(SessionClientId, SessionLoginTitle);

            if (!CheckAuthenticationState())
            {
                var currentSettings = hostSettingsProvider.GetCurrentSettings();
                // Blocks until the provider finishes, then reads the user and tokens to fill
                // LoginResult. A null user leaves the id and name null.
                var result = loginProvider.ExtensibilityLoginSynchronously(SessionLoginTitle, SessionClientId, SessionClientSecret, parentWindowHandle, dialogFactory, currentSettings);

                var userInfo = authenticationAdapter.GetAuthenticatedUserInfo();
                var refreshToken = authenticationAdapter.GetRefreshToken(SessionClientId);
                var accessToken = authenticationAdapter.GetAccessToken(SessionClientId);
                var expirationDatetime = authenticationAdapter.GetAccessTokenExpirationDate(SessionClientId);
                LoginResult.InitializeResult(GetSupportedExtensibilityResult(result.Result), userInfo?.Id, userInfo?.DisplayName, refreshToken, accessToken, expirationDatetime);
            }
            else
            {
                // When the tokens are already valid, LoginResult is updated with Successful but no
                // event is raised.
                RaiseLoginEvent(ExtensibilityResult.Successful, false);
            }

            // Set on both branches, so code running later in this logical context sees the current
            // client id and secret.
            CallContext.LogicalSetData("3dPartyClientId", new ClientContext { ClientId = SessionClientId, ClientSecret = SessionClientSecret });

            return LoginResult;
        }

        private bool ProcessLogin(IntPtr? parentWindowHandle, bool raiseEvent)
        {
            // Stays false on the already-authenticated branch, which is the value the relogin path
            // reads as online.
            bool loginResult = false;

            EchoingServiceAdapter.SaveExtensibilityTitle(SessionClientId, SessionLoginTitle);

            if (!CheckAuthenticationState())
            {
                var currentSettings = hostSettingsProvider.GetCurrentSettings();
                // Hands raiseEvent to the provider; the bool it returns is passed back unchanged.
                loginResult = loginProvider.ExtensibilityLogin(SessionLoginTitle, SessionClientId, SessionClientSecret, parentWindowHandle, dialogFactory, currentSettings, raiseEvent);
            }
            else
            {
                RaiseLoginEvent(ExtensibilityResult.Successful, raiseEvent);
            }

            CallContext.LogicalSetData("3dPartyClientId", new ClientContext { ClientId = SessionClientId, ClientSecret = SessionClientSecret });

            return loginResult;
        }

        private void RaiseLoginEvent(ExtensibilityResult result, bool raiseEvent = true)
        {
            string loginId = null;
            string userName = null;
            string refreshToken = null;
            string accessToken = null;
            DateTime expirationDate = DateTime.MinValue;

            // Only a successful result reads the user and tokens. Any other result leaves nulls
            // and DateTime.MinValue; the user is used here without a null check.
            if (result == ExtensibilityResult.Successful)
            {
                var user = authenticationAdapter.GetAuthenticatedUserInfo();
                loginId = user.Id;
                userName = user.DisplayName;
                refreshToken = authenticationAdapter.GetRefreshToken(SessionClientId);
                accessToken = authenticationAdapter.GetAccessToken(SessionClientId);
                expirationDate = authenticationAdapter.GetAccessTokenExpirationDate(SessionClientId);
            }

            // LoginResult is updated before the event is raised, so a caller using CheckResult and
            // an event listener see the same values.
            LoginResult.NullCheck(i => i.InitializeResult(result, loginId, userName, refreshToken, accessToken, expirationDate));

            // The condition requires both raiseEvent and at least one subscriber; the helper
            // decides how the handler invocation is dispatched.
            asyncEventHelper.RaiseAsyncEvent(() => raiseEvent && LoginResultEvent != null,
                                             () =>
                                             {
                                                 LoginEventArg e = new LoginEventArg(result, loginId, userName, refreshToken, accessToken, expirationDate);
                                                 TraceHelper.TraceEvent(LoginResultEvent, typeof(LoginEventArg), e);
                                                 LoginResultEvent(this, e);
                                             });
        }

        private void RaiseLogoutEvent(bool isRenviDexLogout)
        {
            // Without an authenticated session, no tokens are removed and no logout event is
            // raised.
            if (IsAuthenticated)
            {
                if (isRenviDexLogout)
                {
                    //Remove access tokens for save session after logout from RenviDex in IE mode
                    authenticationAdapter.RemoveAccessTokens(SessionClientId);
                }

                TraceHelper.TraceEvent(LogoutEvent, typeof(LogoutEventArg), null);
                asyncEventHelper.RaiseAsyncEvent(() => LogoutEvent != null, () => LogoutEvent(this, null));
            }
        }

        private bool CheckAuthenticationState()
        {
            // Runs through oAuthLocker keyed by the client id. Tokens count as valid when the
            // client is authenticated and the expiry is later than local DateTime.Now. Otherwise a
            // refresh-token exchange is tried, and its bool is the result. Example: expiry at
            // 10:00 checked at 10:05 triggers the refresh.
            return oAuthLocker.ExecuteLocked(SessionClientId,
                                             () =>
                                             {
                                                 if (authenticationAdapter.IsClientAuthenticated(SessionClientId) &&
                                                     authenticationAdapter.GetAccessTokenExpirationDate(SessionClientId) > DateTime.Now)
                                                 {
                                                     return true;
                                                 }

                                                 return authenticationAdapter.TryObtainTokenByRefreshToken(SessionClientId, SessionClientSecret);
                                             });
        }

        #endregion

        #region Implementation of IDisposable

        public void Dispose()
        {
            // Releases everything registered with ResourcesToRelease, including the four
            // constructor subscriptions.
            ResourcesToRelease.Dispose();
        }

        #endregion
    }
}

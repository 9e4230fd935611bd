/*
 * Extends the base authorization proxy with a synchronous login and a user-id lookup.
 * LoginSynchronously resets the inherited session state, stores the caller's credentials, title
 * and instance id, then either returns a missing-parameter result or hands off to ProcessLogin.
 * Each login is wrapped by a trace-log decorator (entry, exception, exit) and a journal decorator
 * (entry only), both fetched lazily from ExtensibilityFactory and shared by all instances.
 */
namespace ZentaNor.Client.Extensibility
{
    using System;
    using System.Runtime.Remoting.Messaging;
    using ZentaNor.Client.COM;
    using ZentaNor.Client.COM.Helpers;
    using ZentaNor.Client.COM.Interfaces;
    using ZentaNor.Client.COM.Models;
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
    using ZentaNor.Client.Common.Helpers;
    using ZentaNor.Decorators.Contract;
    using ZentaNor.Decorators.Contract.DecoratorFactories;
    using ZentaNor.Rest.Infrastructure.Interfaces;
    using ZentaNor.Rest.Contracts.Models;

    public class AuthorizationContext2Proxy : AuthorizationContextProxy, IAuthorizationContext2Proxy
    {
        /// <summary>
        /// Static and lazy, so the factory runs once, on first use, and every instance shares the
        /// decorator; Lazy's default mode lets only one thread run the factory.
        /// </summary>
        private static Lazy<IExtensibilityJournalDecorator> IExtensibilityJournalDecorator =
            new Lazy<IExtensibilityJournalDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityJournalDecorator>);

        private static Lazy<IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator =
            new Lazy<IExtensibilityTraceLogCallDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityTraceLogCallDecorator>);

        private IUserAdapter userAdapter;

        public AuthorizationContext2Proxy(IExtensibilityDialogFactory dialogFactory, IEchoingServiceAdapter echoingServiceAdapter, IExceptionLogger exceptionLogger, IRequestLoginProvider loginProvider, IAuthenticationAdapter authenticationAdapter, IEventStream globalEvents, IExtensibilityEventStream extensibilityEvents, ITaskFactoryHelper taskFactoryHelper, AsyncEventHelper asyncEventHelper, IHostSettingsProvider hostSettingsProvider, IOfflineModeManager offlineModeManager, IMessageProvider messageProvider, IInternetConnectionAdapter internetConnectionAdapter, IOAuthLocker oAuthLocker, IUserAdapter userAdapter)
            : base(dialogFactory, echoingServiceAdapter, exceptionLogger, loginProvider, authenticationAdapter, globalEvents, extensibilityEvents, taskFactoryHelper, asyncEventHelper, hostSettingsProvider, offlineModeManager, messageProvider, internetConnectionAdapter, oAuthLocker)
        {
            this.userAdapter = userAdapter;
        }

        /// <summary>
        /// Asks the user adapter again on every read and unwraps the result with ToResult; nothing
        /// is cached here.
        /// </summary>
        public string RenviDexUserId => userAdapter.GetCurrentUserId().ToResult();

        [JournalMethod()]
        public ILoginResult LoginSynchronously([JournalParameter()] string title, [JournalParameter(HashParameterValue = true, Name = "client id hash")] string clientId, string clientSecret, [JournalParameter(Name = "parent window")] nint? parentWindowHandle = null)
        {
            ILoginResult returnValue = default(ILoginResult);
            var callInformation = new DecoratorAddin.Decorators.CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { title, clientId, clientSecret, parentWindowHandle }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

                // Journalling log
                AuthorizationContext2Proxy.IExtensibilityJournalDecorator.Value.OnEntry(callInformation);
                // State is reset before the credentials are checked, so a call with missing
                // credentials still clears the offline flag, replaces the previous LoginResult and
                // stores the empty values.
                IsOffline = false;
                LoginResult = new LoginResult();
                SessionClientId = clientId;
                SessionClientSecret = clientSecret;
                SessionLoginTitle = title;

                // The logical call context flows to code called from here and to asynchronous work
                // started from it, so code further down the login can read the instance id back by
                // this key.
                CallContext.LogicalSetData("3dPartyInstanceId", ExtensibilityInstanceId);

                SaveExtensibilityHwnd(parentWindowHandle);

                // Drive / MRU / Outlook will all pass in valid client credentials as long as client has been installed correctly
                // In the rare exception they don't -> return an error result
                if (string.IsNullOrEmpty(SessionClientId) || string.IsNullOrEmpty(SessionClientSecret))
                {
                    // Example: clientId "abc" with an empty clientSecret ends here, ProcessLogin
                    // is not called, and the caller gets the fresh LoginResult carrying
                    // ProtocolParameterMissing.
                    LoginResult.InitializeResult(ExtensibilityResult.ProtocolParameterMissing);
                    returnValue = LoginResult;
                }
                else
                {
                    returnValue = ProcessLogin(parentWindowHandle);
                }
            }
            catch (Exception ex)
            {
                // This also catches exceptions from the decorators' own OnEntry calls; if the
                // trace decorator swallows one, returnValue stays null and OnExit still runs with
                // it.
                var swallowException = AuthorizationContext2Proxy.IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex);
                if (swallowException)
                {
                    // Just return null in this case
                }
                else
                {
                    // A bare throw keeps the original stack trace, and OnExit below is skipped for
                    // this call.
                    throw;
                }
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, returnValue);

            return returnValue;
        }
    }
}

using System;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Interfaces;

namespace ZentaNor.Client.Extensibility
{
    /// <summary>
    /// A base class for classes that implements interface IAuthorizationContext
    /// </summary>
    public class AutorizationContextBase
    {
        private IAuthorizationContext authorizationContext;

        /// <summary>
        /// Provides IAuthorizationContext interface implementation service instance
        /// </summary>
        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            this.authorizationContext = context;
        }

        /// <summary>
        /// Current session ClientSecret
        /// </summary>
        protected string SessionClientSecret => authorizationContext.NullCheck(x => x.GetAuthorizationContextProxy().SessionClientSecret);

        /// <summary>
        /// Current session client id
        /// </summary>
        public string SessionClientId => authorizationContext.NullCheck(x => x.GetAuthorizationContextProxy().SessionClientId);

        /// <summary>
        /// Indicates that current session is authenticated
        /// </summary>
        protected bool IsAuthenticated => authorizationContext.NullCheck(x => x.GetAuthorizationContextProxy().IsAuthenticated);

        /// <summary>
        /// Current extensibility instance id
        /// </summary>
        public string ExtensibilityInstanceId => authorizationContext.NullCheck(x => x.GetAuthorizationContextProxy().ExtensibilityInstanceId);

        /// <summary>
        /// Window handler of host app
        /// </summary>
        public IntPtr? LastExtensibilityHwnd => authorizationContext?.GetAuthorizationContextProxy().LastExtensibilityHwnd;

        /// <summary>
        /// Indicates that authoraziont context was populated
        /// </summary>
        protected bool HasContext => authorizationContext != null;

        /// <summary>
        /// Causes a authorization flow for authoraziont context
        /// </summary>
        protected Task Login(IntPtr? parentWindowHandle = null) => authorizationContext.GetAuthorizationContextProxy().Login(parentWindowHandle);

        /// <summary>
        /// Causes an authorization flow for authoraziont context and calls notAutorizedAction if was not autorized
        /// </summary>
        protected bool TryAuthenticate(Action notAuthenticatedAction, IntPtr? parentWindowHandle = null)
        {
            // This overload always allows the automatic login flow.
            return TryAuthenticate(notAuthenticatedAction, true, parentWindowHandle);
        }

        /// <summary>
        /// Returns true only when the session is authenticated and checkIntegrationState returns
        /// false. Every failure path reports its reason through populateResultAction.
        /// </summary>
        public bool TryAuthenticateAndCheckIntegrationState(Action<ExtensibilityResult> populateResultAction,
            Func<bool> checkIntegrationState, IntPtr? parentWindowHandle = null)
        {
            // On failed authentication, stop at FailedAuth: the window handle is not saved and the
            // integration check does not run.
            if (!TryAuthenticate(() => populateResultAction(ExtensibilityResult.FailedAuth), parentWindowHandle))
                return false;

            // Saved only after authentication succeeds, so LastExtensibilityHwnd reflects the last
            // authorized call.
            SaveExtensibilityHwnd(parentWindowHandle);

            // A true result from the check means the call is blocked, not that it passed.
            if (checkIntegrationState())
            {
                populateResultAction(ExtensibilityResult.BlockedByVersionCheck);
                return false;
            }

            return true;
        }

        protected bool TryAuthenticate(Action notAuthenticatedAction, bool autoLogin, IntPtr? parentWindowHandle = null)
        {
            // Store the instance id in the logical call context before any login, so code later in
            // this logical flow, including work started by Login, can read it under
            // "3dPartyInstanceId".
            CallContext.LogicalSetData("3dPartyInstanceId", this.ExtensibilityInstanceId);

            // Login is attempted only when a context is set, the session is not yet authenticated
            // and autoLogin is true.
            if (this.HasContext && !this.IsAuthenticated && autoLogin)
            {
                // Blocks the caller until the login flow ends, so the following IsAuthenticated
                // read sees its outcome.
                this.Login(parentWindowHandle).Wait();
            }

            // Read again rather than reused, because Login may have changed it.
            var result = this.IsAuthenticated;
            // With autoLogin false, notAuthenticatedAction never runs and the caller only gets
            // false.
            if (!result && autoLogin)
            {
                notAuthenticatedAction();
            }
            return result;
        }

        protected void SaveExtensibilityHwnd(IntPtr? handler)
        {
            // Does nothing when no context has been set.
            authorizationContext?.GetAuthorizationContextProxy().SaveExtensibilityHwnd(handler);
        }


        /// <summary>
        /// Set a 3-rd party app's object type variable with key
        /// </summary>
        public void SetValue(string key, object value)
        {
            authorizationContext.GetAuthorizationContextProxy().SetValue(key, value);
        }

        /// <summary>
        /// Returns 3-rd party app's variable with key.
        /// Makes an cast to TType so if critical case of error throws InvalidCastExeption
        /// </summary>
        public TType GetValue<TType>(string key)
        {
            return authorizationContext.GetAuthorizationContextProxy().GetValue<TType>(key);
        }

        /// <summary>
        /// Removes 3-rd party app's variable with ket
        /// </summary>
        public bool RemoveValue(string key)
        {
            return authorizationContext.GetAuthorizationContextProxy().RemoveValue(key);
        }
    }
}

/*
 * Gates extensibility calls on an authorization context, which is assigned later through
 * SetAuthorizationContext, and on an offline mode manager. TryAuthenticate records the instance id
 * in the logical call context, stops with an offline result when offline mode is on, logs in once
 * if needed, and reports any failure through a callback. With no context set, the NullCheck-based
 * properties return defaults. Login, SetValue, GetValue and RemoveValue, however, expect a context
 * to be present.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Contracts
{
    public class AutorizationContextBase
    {
        private readonly IOfflineModeManager offlineModeManager;

        /// <summary>
        /// Null until SetAuthorizationContext is called.
        /// </summary>
        private IAuthorizationContext authorizationContext;

        public AutorizationContextBase(IOfflineModeManager offlineModeManager)
        {
            this.offlineModeManager = offlineModeManager;
        }

        /// <summary>
        /// These properties use NullCheck, so with no context set the strings come back null and
        /// IsAuthenticated comes back false, instead of throwing.
        /// </summary>
        protected string SessionClientSecret => authorizationContext.NullCheck(
            authorizationContextMap => authorizationContextMap.GetAuthorizationContextProxy().SessionClientSecret);

        public string SessionClientId => authorizationContext.NullCheck(
            authorizationContextMap => authorizationContextMap.GetAuthorizationContextProxy().SessionClientId);

        protected bool IsAuthenticated => authorizationContext.NullCheck(
            authorizationContextMap => authorizationContextMap.GetAuthorizationContextProxy().IsAuthenticated);

        public string ExtensibilityInstanceId => authorizationContext.NullCheck(
            authorizationContextMap => authorizationContextMap.GetAuthorizationContextProxy().ExtensibilityInstanceId);

        protected bool HasContext => authorizationContext != null;

        /// <summary>
        /// Only a context that also implements IAuthorizationContext3 exposes supported features.
        /// Any other context, or no context at all, gives null.
        /// </summary>
        protected ISupportedFeaturesInfo SupportedFeaturesInfo
        {
            get
            {
                var authorizationContext3 = authorizationContext as IAuthorizationContext3;
                return authorizationContext3?.GetSupportedFeatures();
            }
        }

        public IntPtr? LastExtensibilityHwnd => authorizationContext?.GetAuthorizationContextProxy().LastExtensibilityHwnd;

        protected Task Login(IntPtr? parentWindowHandle = null)
        {
            return authorizationContext.GetAuthorizationContextProxy().Login(parentWindowHandle);
        }

        /// <summary>
        /// Shortcut overload that always enables automatic login.
        /// </summary>
        protected bool TryAuthenticate(Action<ExtensibilityResult> populateResultAction, bool checkOfflineMode = true, IntPtr? parentWindowHandle = null)
        {
           return TryAuthenticate(populateResultAction, autoLogin: true, checkOfflineMode, parentWindowHandle);
        }

        /// <summary>
        /// Authentication runs first; only after it succeeds is the window handle saved and the
        /// integration check run. A true result from checkIntegrationState counts as failure and
        /// reports NDIntegrationNotSupportedForCabinet. populateResultAction is called here without
        /// a null check, so it must be non-null on that path.
        /// </summary>
        public bool TryAuthenticateAndCheckIntegrationState(Action<ExtensibilityResult> populateResultAction, Func<bool> checkIntegrationState, bool checkOfflineMode = true, IntPtr? parentWindowHandle = null)
        {
            if (!TryAuthenticate(populateResultAction, checkOfflineMode, parentWindowHandle))
            {
                return false;
            }

            SaveExtensibilityHwnd(parentWindowHandle);

            if (checkIntegrationState())
            {
                populateResultAction(ExtensibilityResult.NDIntegrationNotSupportedForCabinet);
                return false;
            }

            return true;
        }

        protected bool TryAuthenticate(Action<ExtensibilityResult> populateResultAction, bool autoLogin, bool checkOfflineMode = true, IntPtr? parentWindowHandle = null)
        {
            // Set before anything else so the id flows into the async code this call starts,
            // including the login below. It is null when no context is set.
            CallContext.LogicalSetData("3dPartyInstanceId", ExtensibilityInstanceId);

            // Offline mode ends the call before any login attempt. The result is
            // NdDocConnectStatusOfflineButLocked only when feature info says NdConnectFileLocking
            // is supported; otherwise it is NdDocConnectStatusOffline.
            if (checkOfflineMode && offlineModeManager.IsOfflineMode())
            {
                populateResultAction?.Invoke(SupportedFeaturesInfo?.IsFeatureSupported(AvailableExtensibilityFeature.NdConnectFileLocking.ToString()) ?? false
                    ? ExtensibilityResult.NdDocConnectStatusOfflineButLocked
                    : ExtensibilityResult.NdDocConnectStatusOffline);
                return false;
            }

            // Blocks on the login task, so a failure inside it surfaces here as an
            // AggregateException.
            if (HasContext && !IsAuthenticated && autoLogin)
            {
                Login(parentWindowHandle).Wait();
            }

            // Reads IsAuthenticated again after the login attempt, so a successful login makes
            // this true.
            var isAuthenticated = HasContext && IsAuthenticated;
            if (!isAuthenticated)
            {
                populateResultAction?.Invoke(ExtensibilityResult.NDIntegrationNotSupported);
            }

            return isAuthenticated;
        }

        protected void SaveExtensibilityHwnd(IntPtr? handler)
        {
            // Does nothing when no context is set.
            authorizationContext?.GetAuthorizationContextProxy().SaveExtensibilityHwnd(handler);
        }

        /// <summary>
        /// SetValue, GetValue and RemoveValue go straight to the context proxy and need a context
        /// to be set.
        /// </summary>
        public void SetValue(string key, object value)
        {
            authorizationContext.GetAuthorizationContextProxy().SetValue(key, value);
        }

        public TType GetValue<TType>(string key)
        {
            return authorizationContext.GetAuthorizationContextProxy().GetValue<TType>(key);
        }

        public bool RemoveValue(string key)
        {
            return authorizationContext.GetAuthorizationContextProxy().RemoveValue(key);
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            authorizationContext = context;
        }
    }
}

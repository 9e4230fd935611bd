/*
 * Answers whether platform integration should be active by combining offline mode with the
 * authentication adapter's setting and the current user.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.BusinessLogic
{
    public class PlatformConnectionStateProvider : IPlatformConnectionStateProvider
    {
        private readonly IAuthenticationAdapter authenticationAdapter;
        private readonly IOfflineModeManager offlineModeManager;

        public PlatformConnectionStateProvider(IAuthenticationAdapter authenticationAdapter, IOfflineModeManager offlineModeManager)
        {
            this.authenticationAdapter = authenticationAdapter;
            this.offlineModeManager = offlineModeManager;
        }

        public bool IsIntegrationDisabled(bool bypassOfflineMode = false)
        {
            // && binds tighter than ||, so with bypassOfflineMode true, offline mode is ignored
            // and IsAuthenticationEnabled alone decides.
            return !bypassOfflineMode && offlineModeManager.IsOfflineMode()
                || !authenticationAdapter.IsAuthenticationEnabled();
        }

        public bool IsClientAuthenticated()
        {
            // Fetches the current user info on each call; a null display name counts as not
            // authenticated.
            return authenticationAdapter.GetAuthenticatedUserName() != null;
        }
    }
}

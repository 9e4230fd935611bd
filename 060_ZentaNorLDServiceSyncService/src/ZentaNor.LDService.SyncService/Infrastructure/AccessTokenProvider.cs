/*
 * Hands out a fresh access token for stored credentials when a caller's token has expired.
 * Refreshes run one at a time under a lock; a caller holding an old token gets the one another
 * caller has already stored, without asking the server again. Otherwise new tokens are obtained
 * through the host's client, and both the access and refresh tokens are saved before the access
 * token is returned.
 */
using SimpleInjector;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;

namespace ZentaNor.LDService.SyncService.Infrastructure
{
    public class AccessTokenProvider : IAccessTokenProvider
    {
        private readonly object refreshLock = new object();
        private readonly Container container;
        private readonly IIdentityManager identityManager;
        private readonly IStorageContextFactory storageContextFactory;

        public AccessTokenProvider(Container container, IIdentityManager identityManager, IStorageContextFactory storageContextFactory)
        {
            this.container = container;
            this.identityManager = identityManager;
            this.storageContextFactory = storageContextFactory;
        }

        public string RefreshAccessToken(int credentialsId, string expiredAccessToken)
        {
            lock (refreshLock)
            {
                var credentials = identityManager.GetCredentialsById(credentialsId);
                // If the stored token is "B" and the caller's expired one is "A", someone has
                // already refreshed, so "B" is returned; an empty stored token always forces a
                // refresh.
                if (!string.IsNullOrEmpty(credentials.AccessToken) && credentials.AccessToken != expiredAccessToken)
                {
                    return credentials.AccessToken;
                }

                // The clients are made by the factory, which needs this provider: it is taken from the container when needed.
                var clientsFactory = container.GetInstance<IOperationalDradaZosFactory>();
                var tokens = clientsFactory.GetOperationalDradaZo(credentials.HostSettings.HostName)
                    .ObtainRefreshTokenByCredential(credentials, identityManager, clientsFactory);

                using (var dbContext = storageContextFactory.GetStorageContext())
                {
                    // The credentials are loaded again in a new context so the save updates the
                    // tracked row.
                    var stored = dbContext.Credentials.Find(credentialsId);
                    stored.AccessToken = tokens.AccessToken;
                    stored.RefreshToken = tokens.RefreshToken;
                    // The new refresh token must be stored as well, since later refreshes start
                    // from it.
                    dbContext.SaveChanges();
                }

                return tokens.AccessToken;
            }
        }
    }
}

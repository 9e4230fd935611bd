/*
 * Stores and reads one refresh token per client key, which serves as the entity's lookup id in the
 * generic repository.
 */
using ZentaNor.Client.Dal.Abstract;
using ZentaNor.Client.Dal.Models;

namespace ZentaNor.Client.Dal
{
    public class AuthenticationDataRepository : GenericRepository<AuthenticationDataEntity>
    {
        public AuthenticationDataRepository(IDbContext storage)
            : base(storage)
        {

        }

        /// <summary>
        /// Inserts a new entity when the key is unknown and otherwise overwrites the token on the
        /// existing one. Nothing here calls a save.
        /// </summary>
        internal void SaveRefreshToken(string clientKey, string refreshToken)
        {
            var authenticationData = GetByID(clientKey);
            if (authenticationData == null)
            {
                authenticationData = new AuthenticationDataEntity
                {
                    ClientKey = clientKey,
                    RefreshToken = refreshToken
                };
                this.Insert(authenticationData);
            }
            authenticationData.RefreshToken = refreshToken;
            return;
        }
        
        internal string GetRefreshToken(string clientKey)
        {
            var authenticationData = GetByID(clientKey);
            // Returns null when no entity exists for the key.
            return authenticationData?.RefreshToken;
        }
    }
}

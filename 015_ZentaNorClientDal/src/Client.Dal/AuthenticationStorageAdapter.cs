/*
 * Keeps per-client authentication tokens. Refresh tokens are written encrypted through a unit of
 * work resolved from the container. Access tokens and their expiry live only in an in-memory
 * concurrent map keyed by client key. SaveTokens writes both inside one transaction scope, and
 * GetRefreshToken reads the stored value back and decrypts it. One lock object serialises the
 * database sections and clearing the map, while the access-token getters read the map without it.
 */
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using DecoratorAddin.Attributes;
using LiteDB;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Client.Dal.Security;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Client.Dal
{
    public class AuthenticationStorageAdapter : IAuthenticationStorageAdapter
    {
        /// <summary>
        /// Minutes added to the server lifetime so a token counts as expired early, e.g. ExpiresIn
        /// 3600 saved at 10:00:00 gives 10:58:00.
        /// </summary>
        private const int ExpirationDateCorrection = -2;
        private readonly IInjectionContainer container;
        private readonly ILoginSettings loginSettings;
        /// <summary>
        /// Held by the refresh-token read, the save and the map clear; the access-token getters and
        /// ResetCurrentUserInfo do not take it.
        /// </summary>
        private readonly object locker;
        /// <summary>
        /// Not persisted: after ClearAccessTokensData or a new instance, GetAccessToken returns
        /// null and the expiry is in the past until SaveTokens runs again.
        /// </summary>
        private readonly ConcurrentDictionary<string, AccessTokenInfo> tokens;

        public AuthenticationStorageAdapter(
            IInjectionContainer container,
            ICryptographer refreshTokenCryptographer,
            ILoginSettings loginSettings)
        {
            this.container = container;
            this.loginSettings = loginSettings;
            this.RefreshTokenCryptographer = refreshTokenCryptographer;
            this.locker = new object();
            this.tokens = new ConcurrentDictionary<string, AccessTokenInfo>();
        }

        /// <summary>
        /// Encrypts refresh tokens on save and decrypts them on read, so the instance here at read
        /// time must match what was used when the value was stored.
        /// </summary>
        public ICryptographer RefreshTokenCryptographer { get; set; }

        public string GetRefreshToken(string key)
        {
            this.ValidateKey(key);
            lock (this.locker)
            {
                using (var unitOfWork = this.container.Resolve<IUnitOfWork>())
                {
                    var refreshToken = unitOfWork.AuthenticationDataRepository.GetById(key)?.RefreshToken;

                    // A token saved while storing was enabled is wiped once the setting is off:
                    // the record is replaced by one holding only the key and a null token, and the
                    // caller gets null.
                    if (!this.loginSettings.StoreRefreshToken && !string.IsNullOrWhiteSpace(refreshToken))
                    {
                        unitOfWork.AuthenticationDataRepository.Upsert(new AuthenticationDataEntity
                                                                       {
                                                                           ClientKey    = key,
                                                                           RefreshToken = null
                                                                       });

                        return null;
                    }

                    // Otherwise the stored ciphertext goes through the cryptographer to give back
                    // the plain refresh token.
                    return refreshToken.NullCheck(i => this.RefreshTokenCryptographer.Decrypt(i));
                }
            }
        }

        /// <summary>
        /// Same result as GetRefreshToken, except a CryptographicException from decryption becomes
        /// null; a blank key still throws ArgumentException.
        /// </summary>
        public string RetrieveRefreshToken(string key)
        {
            try
            {
                return this.GetRefreshToken(key);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        [Aspect(Decorators = new[] { typeof(ILogAnalyticsInfoDecorator) })]
        public void SaveTokens(NdRefreshTokenResponse accessTokens, string key)
        {
            lock (this.locker)
            {
                this.ValidateKey(key);
                using (var unitOfWork = this.container.Resolve<IUnitOfWork>())
                {
                    // The access token is taken before the transaction, but the expiry and map
                    // update are set inside it, after the database upsert.
                    var tokenInfo = new AccessTokenInfo
                                    {
                                        AccessToken = accessTokens.NullCheck(response => response.AccessToken)
                                    };

                    unitOfWork.PerformInTransactionScope(() =>
                                                         {
                                                             // With StoreRefreshToken off, null is written, which
                                                             // also removes any refresh token stored earlier for
                                                             // this key.
                                                             unitOfWork.AuthenticationDataRepository.Upsert(
                                                                 new AuthenticationDataEntity
                                                                 {
                                                                     ClientKey =
                                                                         key,
                                                                     RefreshToken =
                                                                         this.loginSettings
                                                                             .StoreRefreshToken
                                                                             ? accessTokens.NullCheck(
                                                                                 response =>
                                                                                     this
                                                                                         .RefreshTokenCryptographer
                                                                                         .Encrypt(
                                                                                             response
                                                                                                 .RefreshToken))
                                                                             : null
                                                                 });

                                                             tokenInfo.AccessTokenExpirationDate =
                                                                 accessTokens.NullCheck(response =>
                                                                                            this.GetExpirationDate(response
                                                                                                                       .ExpiresIn));

                                                             // The whole entry for the key is replaced by the new
                                                             // info, whatever was cached before.
                                                             this.tokens.AddOrUpdate(key,
                                                                                     tokenInfo,
                                                                                     (s, info) => tokenInfo);
                                                         });
                }
            }
        }

        /// <summary>
        /// Clears the value of the "CurrentUser" setting, creating that record first if it is
        /// missing; it neither locks nor validates a key.
        /// </summary>
        public void ResetCurrentUserInfo()
        {
            using (var unitOfWork = this.container.Resolve<IUnitOfWork>())
            {
                var currentUserInfo = unitOfWork.SettingsRepository.GetById("CurrentUser") ??
                                      new SettingInfoEntity { SettingId = "CurrentUser" };

                currentUserInfo.Value = null;
                unitOfWork.SettingsRepository.Upsert(currentUserInfo);
            }
        }

        public DateTime GetAccessTokenExpirationDate(string key)
        {
            this.ValidateKey(key);
            if (this.tokens.TryGetValue(key, out var info))
            {
                // A missing expiry, like a missing key below, gives a time one minute in the past
                // so callers treat the token as expired.
                return info.AccessTokenExpirationDate ?? DateTime.Now.AddMinutes(-1);
            }

            return DateTime.Now.AddMinutes(-1);
        }

        public string GetAccessToken(string key)
        {
            this.ValidateKey(key);
            if (this.tokens.TryGetValue(key, out var info))
            {
                // Returned without checking expiry; callers check GetAccessTokenExpirationDate for
                // that.
                return info.AccessToken;
            }

            return null;
        }

        public void ClearAccessTokensData()
        {
            lock (this.locker)
            {
                // Only the cached access tokens go; refresh tokens in the database are kept.
                this.tokens.Clear();
            }
        }

        private DateTime GetExpirationDate(int expiresIn)
        {
            // Local time, matching the DateTime.Now fallbacks in GetAccessTokenExpirationDate.
            var date = DateTime.Now;
            date = date.AddSeconds(expiresIn);
            date = date.AddMinutes(ExpirationDateCorrection);

            return date;
        }

        private void ValidateKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException("Parameter can't be empty", nameof(key));
            }
        }
    }
}

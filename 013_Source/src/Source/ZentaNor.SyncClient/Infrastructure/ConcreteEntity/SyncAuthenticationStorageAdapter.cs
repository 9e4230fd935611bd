/*
 * Adapts the protected saver to the authentication storage interface. Each token read and write
 * goes straight to the saver, and every key argument is ignored. Clearing is done by saving null
 * tokens. RetrieveRefreshToken differs from GetRefreshToken only in turning a cryptographic
 * failure into a null result.
 */
using System;
using System.Security.Cryptography;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;

namespace ZentaNor.SyncClient.Infrastructure.ConcreteEntity
{
    public class SyncAuthenticationStorageAdapter : IAuthenticationStorageAdapter
    {
        private readonly IProtectedSaver saver;

        public SyncAuthenticationStorageAdapter(IProtectedSaver saver)
        {
            this.saver = saver;
        }

        public string GetAccessToken(string key = null)
        {
            return saver.GetAccessToken();
        }

        public DateTime GetAccessTokenExpirationDate(string key = null)
        {
            return saver.GetAccessTokenExpirationDate();
        }

        public string GetRefreshToken(string key = null)
        {
            return saver.GetRefreshToken();
        }

        public void SaveTokens(NdRefreshTokenResponse accessTokens, string key)
        {
            saver.SaveTokens(accessTokens);
        }

        public void ClearAccessTokensData()
        {
            // Clearing reuses SaveTokens with null rather than a separate delete call.
            saver.SaveTokens(null);
        }

        public void ResetCurrentUserInfo()
        {
            saver.ResetCurrentUserInfo();
        }

        /// <summary>
        /// Unlike GetRefreshToken, this lets callers treat an unreadable stored token the same as a
        /// missing one.
        /// </summary>
        public string RetrieveRefreshToken(string key = null) 
        {
            try
            {
                return saver.GetRefreshToken();
            }
            catch (CryptographicException)
            {
                //this exception is raised when user is trying to reopen the sync after it got off session
                return null;
            }
        }
    }
}

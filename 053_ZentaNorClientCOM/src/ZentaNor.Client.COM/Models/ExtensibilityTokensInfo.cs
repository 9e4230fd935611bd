/*
 * Holds an access token, a refresh token, their expiration time and a result code, all set
 * together by Initialize. ToString masks both tokens so that the summary can be printed without
 * revealing them.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IExtensibilityTokensInfo))]
    [Guid("ED0DEB2E-6AFE-4EC2-A981-C82479FE8C8B")]
    [ComVisible(true)]
    [ProgId("ZentaNor.ExtensibilityTokensInfo")]
    public class ExtensibilityTokensInfo : IExtensibilityTokensInfo
    {
        public int Result { get; private set; }
        public string AccessToken { get; private set; }
        public string RefreshToken { get; private set; }
        public DateTime ExpirationDate { get; private set; }
        
        public void Initialize(ExtensibilityResult result, string accessToken, string refreshToken, DateTime expirationDate)
        {
            Result = (int)result;
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            ExpirationDate = expirationDate;
        }

        public override string ToString()
        {
            return $"ExtensibilityTokensInfo: {Result}, AccessToken: {MaskToken(AccessToken)}; RefreshToken: {MaskToken(RefreshToken)}; ExpirationDate: {ExpirationDate}";
        }

        /// <summary>
        /// A null or empty token passes through unchanged, and any other value becomes three
        /// asterisks; for example, a null refresh token prints as empty while a present access
        /// token prints as ***.
        /// </summary>
        private static string MaskToken(string token)
        {
            return string.IsNullOrEmpty(token) ? token : "***";
        }
    }
}

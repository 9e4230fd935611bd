using System;
using System.Security.Cryptography;
using System.Text;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.SyncClient.Cryptographer
{
    /// <summary>
    /// Protects the refresh token for the current Windows user (DPAPI), with an entropy made of the application version
    /// and the user's SID, so that the token stored by ndSync can only be read back by the same user and version.
    /// </summary>
    public class RefreshTokenCryptographer : ICryptographer
    {
        private byte[] entropy = new byte[0];

        public void InitializeEntropyData(string entropyData, string salt)
        {
            InitEntropyKey($"{entropyData}_{salt}");
        }

        public void InitEntropyKey(string key)
        {
            entropy = Encoding.UTF8.GetBytes(key ?? string.Empty);
        }

        public string Encrypt(string plainText)
        {
            var protectedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), entropy, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(protectedBytes);
        }

        public string Decrypt(string cipherText)
        {
            var plainBytes = ProtectedData.Unprotect(Convert.FromBase64String(cipherText), entropy, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(plainBytes);
        }
    }
}

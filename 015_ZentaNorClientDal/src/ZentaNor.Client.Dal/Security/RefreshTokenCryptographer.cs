using System;
using System.Security.Cryptography;
using System.Text;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Dal.Security
{
    /// <summary>
    /// Protects the stored refresh tokens with the data protection of the current Windows user, salted with an entropy key
    /// (the client's version and the user's SID), so that another user or another version cannot read them
    /// </summary>
    public class RefreshTokenCryptographer : ICryptographer
    {
        private byte[] entropy;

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
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), entropy, DataProtectionScope.CurrentUser));
        }

        public string Decrypt(string cipherText)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(cipherText), entropy, DataProtectionScope.CurrentUser));
        }
    }
}

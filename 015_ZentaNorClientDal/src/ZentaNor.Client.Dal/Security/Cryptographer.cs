using System;
using System.Security.Cryptography;
using System.Text;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Dal.Security
{
    /// <summary>
    /// Hides the values that the Splunk events carry about the user (the Windows SID) behind AES, with a key made from this
    /// machine's name or from the entropy key given
    /// </summary>
    public class Cryptographer : ICryptographer
    {
        private byte[] key = CreateKey(Environment.MachineName);

        public void InitEntropyKey(string key)
        {
            this.key = CreateKey(key ?? string.Empty);
        }

        public string Encrypt(string plainText)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                var plainBytes = Encoding.UTF8.GetBytes(plainText);
                var cipherBytes = aes.CreateEncryptor().TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                return Convert.ToBase64String(aes.IV) + ":" + Convert.ToBase64String(cipherBytes);
            }
        }

        public string Decrypt(string cipherText)
        {
            var parts = cipherText.Split(':');
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = Convert.FromBase64String(parts[0]);
                var cipherBytes = Convert.FromBase64String(parts[1]);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
            }
        }

        private static byte[] CreateKey(string entropy)
        {
            using (var sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(Encoding.UTF8.GetBytes(entropy));
            }
        }
    }
}

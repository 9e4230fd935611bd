using System;
using System.Security.Cryptography;
using System.Text;

namespace ZentaNor.NdClick.Contracts.Infrastructure.Helpers
{
    /// <summary>
    /// Hides a value that goes into the log (a user name) behind AES with a key made at random when the process starts.
    /// </summary>
    public static class AESEncryption
    {
        private static readonly byte[] Key = Aes.Create().Key;

        public static string Encrypt(string plainText)
        {
            if (plainText == null)
            {
                return null;
            }

            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                var bytes = Encoding.UTF8.GetBytes(plainText);
                var cipher = aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length);
                return Convert.ToBase64String(aes.IV) + ":" + Convert.ToBase64String(cipher);
            }
        }
    }
}

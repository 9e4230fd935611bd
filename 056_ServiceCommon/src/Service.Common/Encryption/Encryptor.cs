/*
 * Encrypts and decrypts strings with AES. The key and IV come from PBKDF2 over a password built
 * from a Windows account name and SID. Encrypt emits Base64 of a fresh random 32-byte salt
 * followed by the ciphertext. Decrypt reads that salt back and derives the same key again, so both
 * sides must run under the same account. Null, empty, non-Base64 or undecryptable input comes back
 * unchanged, so plain values pass through Decrypt.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Principal;
using ZentaNor.LDService.Common.Logger;
using NLog;

namespace ZentaNor.LDService.Common.Encryption
{
    public class Encryptor : IEncryptor
    {
        /// <summary>
        /// Salt length and iteration count are shared by both paths; changing either makes stored
        /// values undecryptable.
        /// </summary>
        private const int DefaultSaltSize = 32;
        private const int DefaultIterationNumber = 1000;
        private static readonly ILogger logger = LoggerProvider.Default.SyncService;
        private readonly SecurityIdentifier sid;
        private readonly NTAccount ntAccount;

        public Encryptor()
        {
        }

        public Encryptor(SecurityIdentifier sid)
        {
            this.sid = sid;
            // The SID is translated once here, so an unmappable SID fails at construction rather
            // than on each call.
            ntAccount = sid.Translate(typeof(NTAccount)) as NTAccount;
        }

        public string Encrypt(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return data;
            }

            byte[] encryptedBytes;
            // This constructor overload generates a random salt of DefaultSaltSize bytes itself.
            using (var deriveBytes = new Rfc2898DeriveBytes(GetPassword(), DefaultSaltSize, DefaultIterationNumber))
            using (var algorithm = CreateSymmetricAlgorithm(deriveBytes))
            using (var transform = algorithm.CreateEncryptor())
            using (var memoryStream = new MemoryStream())
            {
                var salt = deriveBytes.Salt;
                memoryStream.Write(salt, 0, salt.Length);
                memoryStream.Flush();

                using (var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                using (var writer = new StreamWriter(cryptoStream))
                {
                    writer.Write(data);
                }

                // Read only after the CryptoStream is disposed, so the final padded block is
                // written; ToArray still works on the closed stream.
                encryptedBytes = memoryStream.ToArray();
            }

            return Convert.ToBase64String(encryptedBytes);
        }

        public string Decrypt(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return data;
            }

            byte[] encryptedBytes;
            try
            {
                encryptedBytes = Convert.FromBase64String(data);
            }
            catch (FormatException)
            {
                // Not Base64, so the input is treated as plain text and returned.
                return data;
            }

            try
            {
                using (var memoryStream = new MemoryStream(encryptedBytes))
                {
                    var salt = new byte[DefaultSaltSize];
                    // Consumes the 32-byte salt prefix, leaving the stream positioned at the
                    // ciphertext for the CryptoStream.
                    memoryStream.Read(salt, 0, salt.Length);

                    using (var deriveBytes = new Rfc2898DeriveBytes(GetPassword(), salt, DefaultIterationNumber))
                    using (var algorithm = CreateSymmetricAlgorithm(deriveBytes))
                    using (var transform = algorithm.CreateDecryptor())
                    using (var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Read))
                    using (var reader = new StreamReader(cryptoStream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (Exception e)
            {
                // Wrong account, corrupt data or bad padding all land here and return the input as
                // is.
                logger.Error(e, "Unable to decrypt encrypted data.");
                return data;
            }
        }

        private AesCryptoServiceProvider CreateSymmetricAlgorithm(Rfc2898DeriveBytes rfc2898DeriveBytes)
        {
            var algorithm = new AesCryptoServiceProvider();
            // Key is taken before IV from one byte sequence, 32 then 16 bytes with default AES
            // sizes; swapping the order changes both.
            algorithm.Key = rfc2898DeriveBytes.GetBytes(algorithm.KeySize >> 3);
            algorithm.IV = rfc2898DeriveBytes.GetBytes(algorithm.BlockSize >> 3);
            return algorithm;
        }

        private string GetPassword()
        {
            if (sid != null)
            {
                // For example, account "corp\svc" gives "CORP\SVC" followed by the SID string.
                return ntAccount.Value.ToUpper() + sid.Value;
            }

            using (var identity = WindowsIdentity.GetCurrent())
            {
                // If the process identity has no user SID, only the upper-cased name is used.
                return identity.Name.ToUpper() + identity.User?.Value;
            }
        }
    }
}

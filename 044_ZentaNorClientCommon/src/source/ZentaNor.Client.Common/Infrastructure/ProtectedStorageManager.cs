/*
 * Keeps refresh tokens in an XML file in isolated storage scoped to user, domain and assembly,
 * encrypted with Windows DPAPI for the current user. Saving encrypts first, then loads the whole
 * file, changes one entry and rewrites the file under a lock. Reading loads and looks up the entry
 * under the lock and decrypts afterwards. DPAPI's extra entropy combines a registry session key
 * with a hash of the file name, so a token decrypts only while the same key is present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using Microsoft.Win32;
using ZentaNor.Client.Common.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class ProtectedStorageManager : IProtectedStorageManager
    {
        private const string FILE_NAME = "renviDex.xml";
        private const string SESSION_KEY = "SessionKey";
        private readonly IRegistryAdapter registryAdapter;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Serializes the load-change-save cycle within this instance only; other instances or
        /// processes are not covered by this lock.
        /// </summary>
        private readonly object sync = new object();

        public ProtectedStorageManager(IExceptionLogger exceptionLogger, IRegistryAdapter registryAdapter)
        {
            this.registryAdapter = registryAdapter;
            this.exceptionLogger = exceptionLogger;
        }

        public void SaveRefreshToken(string key, string refreshToken)
        {
            // A null or empty token is stored as an empty string without encryption; encryption
            // runs outside the lock.
            string protectedData = string.IsNullOrEmpty(refreshToken) ? string.Empty : EncryptData(refreshToken, GetAdditionalEntropy());
            lock (sync)
            {
                var data = LoadData();
                data.SetItemValue(key, protectedData);
                SaveData(data);
            }
        }

        public string GetRefreshToken(string key)
        {
            string protectedData;
            lock (sync)
            {
                var data = LoadData();
                protectedData = data.GetItemValue(key);
            }
            // Null is given to NullCheck as the fallback when no entry matches; a stored value is
            // decrypted outside the lock.
            return protectedData.NullCheck(x => DecryptData(x, GetAdditionalEntropy()), null);
        }

        private void SaveData(ProtectedStorageData data)
        {
            using (var storageFile = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Domain | IsolatedStorageScope.Assembly, null, null))
            {
                // The old file is deleted first because OpenOrCreate does not truncate, so shorter
                // XML would leave stale trailing bytes; a null argument therefore just removes the
                // file.
                if (storageFile.FileExists(FILE_NAME))
                    storageFile.DeleteFile(FILE_NAME);

                if (data == null)
                    return;

                using (var storageFileStream = new IsolatedStorageFileStream(FILE_NAME, FileMode.OpenOrCreate, storageFile))
                {
                    var serializer = new XmlSerializer(typeof(ProtectedStorageData));
                    serializer.Serialize(storageFileStream, data);
                }
            }
        }

        private ProtectedStorageData LoadData()
        {
            using (var storageFile = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Domain | IsolatedStorageScope.Assembly, null, null))
            {
                if (storageFile.FileExists(FILE_NAME))
                {
                    try
                    {
                        using (var storageFileStream = new IsolatedStorageFileStream(FILE_NAME, FileMode.Open, storageFile))
                        {
                            var serializer = new XmlSerializer(typeof(ProtectedStorageData));
                            return (ProtectedStorageData)serializer.Deserialize(storageFileStream);
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        // XmlSerializer reports malformed XML as InvalidOperationException; the
                        // stream is already closed here, so the file is deleted and every stored
                        // entry is lost.
                        exceptionLogger.Log(ex);
                        storageFile.DeleteFile(FILE_NAME);
                    }
                }
                return new ProtectedStorageData();
            }
        }

        private string DecryptData(string input, byte[] optionalEntropy)
        {
            var itemBytes = Convert.FromBase64String(input);
            // Unprotect needs the same Windows user and exactly the entropy used when encrypting,
            // otherwise it throws CryptographicException.
            var decryptedBytes = ProtectedData.Unprotect(itemBytes, optionalEntropy, DataProtectionScope.CurrentUser);
            return Encoding.Unicode.GetString(decryptedBytes);
        }

        private string EncryptData(string input, byte[] optionalEntropy)
        {
            // UTF-16 bytes match the decoding in DecryptData; Base64 lets the protected bytes fit
            // in an XML attribute.
            var itemBytes = Encoding.Unicode.GetBytes(input);
            var protectedBytes = ProtectedData.Protect(itemBytes, optionalEntropy, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(protectedBytes);
        }

        private byte[] GetAdditionalEntropy()
        {
            // Example: a four-character session key gives 8 bytes, and the 20-byte SHA-1 hash of
            // the file name follows them, for 28 bytes of entropy.
            var entropy = GetBytesFromString(GetSessionKey()).Concat(GetSha1HashData(FILE_NAME));
            return entropy.ToArray();
        }

        private string GetSessionKey()
        {
            // The machine-wide value wins; the per-user value is read only when it is null or
            // empty.
            var key = registryAdapter.GetValue(RegistryHive.LocalMachine, @"Software\VelveDex\ZentaNor", SESSION_KEY, true);
            if (string.IsNullOrEmpty(key))
            {
                key = registryAdapter.GetValue(RegistryHive.CurrentUser, @"Software\VelveDex\ZentaNor", SESSION_KEY, true);
            }

            if (string.IsNullOrEmpty(key))
            {
                // Without a key no entropy can be built, so encrypting or decrypting any non-empty
                // value fails here.
                throw new Exception("Session key is absent!");
            }
            return key;
        }

        private static IEnumerable<byte> GetBytesFromString(string str)
        {
            // Copies the two raw bytes of each char, giving the string's in-memory UTF-16 form.
            var bytes = new byte[str.Length * sizeof(char)];
            Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        private static IEnumerable<byte> GetSha1HashData(string data)
        {
            var sha1 = SHA1.Create();
            return sha1.ComputeHash(Encoding.Default.GetBytes(data));
        }
    }
}

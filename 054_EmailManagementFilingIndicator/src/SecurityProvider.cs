using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace ZentaNor.EmailManagement.FilingIndicator
{
    /// <summary>
    /// Provides cryptographic hashing utilities.
    /// </summary>
    internal class SecurityProvider : ISecurityProvider, ZentaNor.LorsaZa.Common.Interfaces.ISecurityProvider
    {
        /// <summary>
        /// Computes a SHA-512 hash of the supplied input string.
        /// The input is upper-cased before hashing to ensure case-insensitive matching.
        /// </summary>
        public string GetSha512Hash(string input)
        {
            var sb = new StringBuilder();
            // Null or empty input returns an empty string, not a hash, so the two cases give the
            // same result.
            if (!string.IsNullOrEmpty(input))
            {
                using (var crypto = new SHA512Managed())
                {
                    foreach (byte x in crypto.ComputeHash(Encoding.UTF8.GetBytes(input.ToUpper())))
                    {
                        // Two lowercase hex digits per byte turn the 64-byte digest into 128
                        // characters.
                        sb.Append(x.ToString("x2"));
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Computes SHA-512 hashes for every item in the supplied collection.
        /// </summary>
        public IEnumerable<string> GetSha512HashCollection(IEnumerable<string> inputCollection)
        {
            // Nothing is hashed until the result is enumerated, and a null collection throws only
            // then.
            foreach (var item in inputCollection)
            {
                yield return GetSha512Hash(item);
            }
        }
    }
}

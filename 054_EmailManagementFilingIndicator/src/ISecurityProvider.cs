using System.Collections.Generic;

namespace ZentaNor.EmailManagement.FilingIndicator
{
    /// <summary>
    /// Contract for computing SHA-512 hashes.
    /// </summary>
    internal interface ISecurityProvider
    {
        /// <summary>
        /// Computes a SHA-512 hash of the supplied input string.
        /// </summary>
        string GetSha512Hash(string input);

        /// <summary>
        /// Computes SHA-512 hashes for every item in the supplied collection.
        /// </summary>
        IEnumerable<string> GetSha512HashCollection(IEnumerable<string> inputCollection);
    }
}

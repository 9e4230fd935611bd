using System;

namespace ZentaNor.Rest.Infrastructure.Interfaces
{
    /// <summary>Runs token operations of one client id one at a time.</summary>
    public interface IOAuthLocker
    {
        /// <summary>
        /// Returns what func returns; calls made with the same client id wait for each other.
        /// </summary>
        T ExecuteLocked<T>(string clientId, Func<T> func);

        void ExecuteLocked(string clientId, Action action);
    }
}

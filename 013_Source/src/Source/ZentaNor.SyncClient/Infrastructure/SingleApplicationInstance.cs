/*
 * Takes a named, per-user mutex when it is created. IsSingleInstance is true only if this call
 * created the mutex and so owns it.
 */
using System;
using System.Security.Principal;
using System.Threading;

namespace ZentaNor.SyncClient.Infrastructure
{
    /// <summary>
    /// Holds the mutex that lets only one ndSync run for the signed-in Windows user.
    /// </summary>
    public sealed class SingleApplicationInstance : IDisposable
    {
        private const string MutexNameFormat = "ZentaNor.ndSync.{0}";

        private readonly Mutex mutex;

        public SingleApplicationInstance()
        {
            var userName = WindowsIdentity.GetCurrent().Name.Replace('\\', '.');
            mutex = new Mutex(true, string.Format(MutexNameFormat, userName), out var createdNew);
            IsSingleInstance = createdNew;
        }

        public bool IsSingleInstance { get; }

        public void Dispose()
        {
            // Only the owner may release a mutex; a second instance never owned it.
            if (IsSingleInstance)
            {
                mutex.ReleaseMutex();
            }

            mutex.Dispose();
        }
    }
}

/*
 * Runs an action, or a function that returns a value, under a lock chosen by the storage item
 * type.
 */
using System;

namespace ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces
{
    public interface INDSyncStorageLocker
    {
        void ExecuteLocked(Action action, Type typeOfStorageItem);
        T ExecuteLocked<T>(Func<T> function, Type typeOfStorageItem);
    }
}

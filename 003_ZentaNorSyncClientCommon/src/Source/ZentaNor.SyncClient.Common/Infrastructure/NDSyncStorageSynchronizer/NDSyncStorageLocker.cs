/*
 * Runs delegates one at a time per storage item type by locking on one object kept per type Name.
 * Both ExecuteLocked overloads fetch that object and run the delegate inside a Monitor lock, so
 * different types may run in parallel. The one-slot semaphore only guards creating the object, so
 * two first calls cannot make two.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer
{
  using System;
  using System.Collections.Concurrent;
  using System.Threading;
  using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;

  public class NDSyncStorageLocker : INDSyncStorageLocker, IDisposable
  {
    private readonly ConcurrentDictionary<string, object> locks = new();

    private SemaphoreSlim acquireLockSemaphore = new(1, 1);

    private object GetLockObject(string storageItemName)
    {
      acquireLockSemaphore.Wait();

      object @lock;

      try
      {
        if (!locks.TryGetValue(storageItemName, out @lock))
        {
          @lock = new object();

          locks.TryAdd(storageItemName, @lock);
        }
      }
      finally
      {
        acquireLockSemaphore.Release();
      }

      return @lock;
    }

    public void ExecuteLocked(Action action, Type typeOfStorageItem)
    {
      string storageItemName = typeOfStorageItem.Name;

      // A lock is reentrant, so the delegate may call ExecuteLocked again for the same type on the
      // same thread without blocking.
      lock (GetLockObject(storageItemName))
      {
        action.Invoke();
      }
    }

    public T ExecuteLocked<T>(Func<T> function, Type typeOfStorageItem)
    {
      string storageItemName = typeOfStorageItem.Name;

      lock (GetLockObject(storageItemName))
      {
        return function.Invoke();
      }
    }

    public void Dispose()
    {
      if (acquireLockSemaphore.CurrentCount == 0)
      {
        acquireLockSemaphore.Release();
      }

      acquireLockSemaphore.Dispose();

      acquireLockSemaphore = null;
    }
  }
}

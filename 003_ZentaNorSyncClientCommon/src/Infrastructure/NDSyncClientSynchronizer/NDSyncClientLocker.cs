/*
 * Hands out one lock object per envelope id, creating it on the first request and returning that
 * same instance afterwards. A one-slot semaphore serializes lookup and insert, so two first calls
 * for one id cannot get different objects. Entries are never removed here.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.NDSyncClientSynchronizer
{
  using System;
  using System.Collections.Concurrent;
  using System.Threading;

  public class NDSyncClientLocker : INDSyncClientLocker, IDisposable
  {
    private readonly ConcurrentDictionary<string, object> locks = new();
  
    private SemaphoreSlim acquireLockSemaphore = new (1, 1);

    public object GetLockObject(string envelopeId)
    {
      acquireLockSemaphore.Wait();

      object @lock;

      try
      {
        if (!locks.TryGetValue(envelopeId, out @lock))
        {
          @lock = new object();

          locks.TryAdd(envelopeId, @lock);
        }
      }
      finally
      {
        acquireLockSemaphore.Release();
      }

      return @lock;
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

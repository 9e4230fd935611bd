/*
 * Runs a stored Action while holding the storage lock for its storage item type, retrying once
 * after a context refresh when it fails with one of three exception types. Initialize copies the
 * model's storage, type, action and refresh mode and must come before RunAction, since a null type
 * fails when the locker reads its Name. RunAction locks and calls LocalAction, whose first attempt
 * logs and rethrows; on AccessViolationException, DbUpdateConcurrencyException or
 * InvalidOperationException it reloads tracked entities of that type and makes a second attempt
 * that logs and swallows those three types.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer
{
  using System;
  using System.Data.Entity;
  using System.Data.Entity.Core.Objects;
  using System.Data.Entity.Infrastructure;
  using ZentaNor.Client.Common.Contracts.Interfaces;
  using Interfaces;
  using Model;
  using ZentaNor.SyncClient.Common.DAL;

  public class SynchronizationAction
  {
    private readonly IExceptionLogger exceptionLogger;

    private readonly INDSyncStorageLocker ndSyncStorageLocker;

    private ContextManipulationHelper contextManipulationHelper;

    public SynchronizationAction(INDSyncStorageLocker ndSyncStorageLocker,
      IExceptionLogger exceptionLogger)
    {
      this.ndSyncStorageLocker = ndSyncStorageLocker;
      this.exceptionLogger = exceptionLogger;
      contextManipulationHelper = new ContextManipulationHelper();
    }

    public INdSyncStorage NdSyncStorage { get; set; }

    public Action Action { get; set; }

    public Type TypeOfStorageItem { get; set; }

    public RefreshMode RefreshMode { get; set; }
    
    public SynchronizationAction Initialize(SynchronizationActionModel synchronizationActionModel)
    {
      NdSyncStorage = synchronizationActionModel.NdSyncStorage;
      TypeOfStorageItem = synchronizationActionModel.TypeOfStorageItem;
      Action = synchronizationActionModel.Action;
      RefreshMode = synchronizationActionModel.RefreshMode;

      return this;
    }

    protected virtual void LocalAction()
    {
      try
      {
        RunAction(Action, true);
      }
      catch (Exception e)
      {
        if (e is AccessViolationException or DbUpdateConcurrencyException or InvalidOperationException)
        {
          // This means that the entity that was updated is no longer exist
          // We need to remove the entity and try to use the function again
          contextManipulationHelper.RefreshContextItems(NdSyncStorage, TypeOfStorageItem, RefreshMode);

          // Any other exception type from this retry still propagates to the caller.
          RunAction(Action, false);
        }
        else
        {
          throw;
        }
      }
    }

    private void RunAction(Action action, bool throwException)
    {
      try
      {
        action();
      }
      catch (Exception e)
      {
        if (e is AccessViolationException or DbUpdateConcurrencyException or InvalidOperationException)
        {
          // This means that the entity that was updated is no longer exist
          exceptionLogger.Log(e, true, false);

          if (throwException)
          {
            throw;
          }
        }
        else
        {
          throw;
        }
      }
    }

    public void RunAction()
    {
      // The lock is keyed by the type's Name, so two types sharing a Name also share one lock.
      ndSyncStorageLocker.ExecuteLocked(LocalAction, TypeOfStorageItem);
    }
  }
}

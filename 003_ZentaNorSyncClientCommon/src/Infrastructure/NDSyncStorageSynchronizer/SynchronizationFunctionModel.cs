/*
 * Bundles the storage, storage item type, function and refresh mode that SynchronizationFunction
 * copies in Initialize. InitModel sets all four in one fluent call and defaults to StoreWins,
 * under which a refresh overwrites tracked values with the stored ones.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model
{
  using System;
  using System.Data.Entity;
  using System.Data.Entity.Core.Objects;
  using ZentaNor.SyncClient.Common.DAL;

  public class SynchronizationFunctionModel<T>
  {
    public INdSyncStorage NdSyncStorage { get; set; }

    public Type TypeOfStorageItem { get; set; }

    public Func<T> Function { get; set; }

    public RefreshMode RefreshMode { get; set; }

    public SynchronizationFunctionModel<T> InitModel(INdSyncStorage ndSyncStorage, Type typeOfStorageItem, Func<T> function, RefreshMode refreshMode = RefreshMode.StoreWins)
    {
      NdSyncStorage = ndSyncStorage;
      TypeOfStorageItem = typeOfStorageItem;
      Function = function;
      RefreshMode = refreshMode;

      return this;
    }
  }
}

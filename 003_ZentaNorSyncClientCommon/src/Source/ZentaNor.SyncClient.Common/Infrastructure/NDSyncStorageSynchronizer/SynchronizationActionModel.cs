/*
 * Bundles the storage, storage item type, action and refresh mode that SynchronizationAction
 * copies in Initialize. InitModel sets all four in one fluent call and defaults to StoreWins,
 * under which a refresh overwrites tracked values with the stored ones.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model
{
  using System;
  using System.Data.Entity;
  using System.Data.Entity.Core.Objects;
  using ZentaNor.SyncClient.Common.DAL;

  public class SynchronizationActionModel
  {
    public INdSyncStorage NdSyncStorage { get; set; }

    public Type TypeOfStorageItem { get; set; }

    public Action Action { get; set; }

    public RefreshMode RefreshMode { get; set; }

    public SynchronizationActionModel InitModel(INdSyncStorage ndSyncStorage, Type typeOfStorageItem, Action action, RefreshMode refreshMode = RefreshMode.StoreWins)
    {
      NdSyncStorage = ndSyncStorage;
      TypeOfStorageItem = typeOfStorageItem;
      Action = action;
      RefreshMode = refreshMode;

      return this;
    }
  }
}

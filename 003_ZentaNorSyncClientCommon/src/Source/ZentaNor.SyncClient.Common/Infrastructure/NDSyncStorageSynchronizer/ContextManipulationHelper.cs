/*
 * Reloads tracked entities of one storage item type through the Entity Framework ObjectContext
 * behind the storage, keeping entries that have a key, are not Added, and whose runtime type's
 * base type shares the given type's Name.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer
{
  using System;
  using System.Data.Entity;
  using System.Data.Entity.Core.Objects;
  using System.Data.Entity.Infrastructure;
  using System.Linq;
  using ZentaNor.SyncClient.Common.DAL;

  public class ContextManipulationHelper
  {
    public void RefreshContextItems(INdSyncStorage ndSyncStorage, Type typeOfStorageItem, RefreshMode refreshMode)
    {
      ObjectContext objectContext = ((IObjectContextAdapter)ndSyncStorage).ObjectContext;

      var objects = objectContext
        .ObjectStateManager.GetObjectStateEntries(EntityState.Unchanged | EntityState.Added | EntityState.Deleted | EntityState.Modified)
        .Where(entry => entry.EntityKey != null
                        && entry.State != EntityState.Added
                        && entry.Entity.GetType().BaseType != null
                        && entry.Entity.GetType().BaseType.Name == typeOfStorageItem.Name)
        .Select(entry => entry.Entity)
        .ToList();

      objectContext.Refresh(refreshMode, objects);
    }
  }
}

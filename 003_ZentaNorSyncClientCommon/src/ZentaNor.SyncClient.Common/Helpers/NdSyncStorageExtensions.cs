/*
 * Reports whether the storage's change tracker has marked the entity Deleted, meaning it has been
 * removed but the removal is not yet saved.
 */
using System.Data.Entity;
using ZentaNor.SyncClient.Common.DAL;

namespace ZentaNor.SyncClient.Common.Helpers
{
    public static class NdSyncStorageExtensions
    {
        public static bool IsDeleted<TEntity>(this INdSyncStorage ndSyncStorage, TEntity entity) where TEntity : class =>
            ndSyncStorage.Entry(entity).State == EntityState.Deleted;
    }
}

/*
 * DbSet extension that removes a not-synced item by user and envelope id, doing nothing when no
 * such row exists.
 */
using System.Data.Entity;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.DAL.DbSetExtensions
{
    public static class LongPathItemsDbSetExtensions
    {
        #region Methods

        public static void DeleteLongPathItem(
           this DbSet<NotSyncedItem> notSyncedItemsDbSet, string itemEnvelopeId, string userId)
        {
            // Find matches values against the entity's key columns in their declared order, so the
            // argument order matters. A missing row returns null. Remove only marks the entity,
            // and SaveChanges must run to delete it.
            var item = notSyncedItemsDbSet.Find(userId, itemEnvelopeId);
            if (item != null)
            {
                notSyncedItemsDbSet.Remove(item);
            }
        }

        #endregion
    }
}

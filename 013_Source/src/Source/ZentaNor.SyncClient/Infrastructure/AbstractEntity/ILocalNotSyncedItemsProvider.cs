/*
 * Contract for listing the local items that are not yet synchronized for a given user.
 */
using System.Collections.Generic;
using ZentaNor.SyncClient.Infrastructure.Models;

namespace ZentaNor.SyncClient.Infrastructure.AbstractEntity
{
    public interface ILocalNotSyncedItemsProvider
    {
        IEnumerable<LocalNotSyncedItem> GetLocalNotSyncedItems(string userId);
    }
}

/*
 * Builds and recognises temporary ids, in the form "T:name:parent:ticks", for items known only
 * locally.
 */
namespace ZentaNor.SyncClient.Common.Helpers
{
    using ZentaNor.SyncClient.Common.DAL.Models;

    public static class LocalNotSyncedItemsIdProvider
    {
        private const string IdPrefix = "T";

        public static string GetLocalNotSyncedItemId(SyncItem localNotSyncedItem)
        {
            // Missing creation ticks become 0, so "a.txt" under parent "P1" with no ticks gives
            // "T:a.txt:P1:0".
            return $"{IdPrefix}:{localNotSyncedItem.LocalName}:{localNotSyncedItem.ParentContainerEnvelopeId}:{localNotSyncedItem.CreationDateUtcTicks.GetValueOrDefault()}";
        }

        public static bool CheckIfHasLocalNotSyncedItemId(this SyncItem syncItem)
        {
            // A blank EnvelopeId also counts as a local-only id.
            return string.IsNullOrWhiteSpace(syncItem.EnvelopeId) || syncItem.EnvelopeId.StartsWith(IdPrefix);
        }
    }
}

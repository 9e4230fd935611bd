/*
 * Exposes a list of local items that are not synced as a three-column table that CSVWritingVisitor
 * can write.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.SyncClient.Properties;

namespace ZentaNor.SyncClient.Infrastructure.Models
{
    /// <summary>
    /// The table of the local items that are not synchronized, as the settings window exports it to a CSV file.
    /// </summary>
    public class LocalNotSyncedItemsVisitable : IVisitable
    {
        /// <summary>
        /// Keeps the caller's list itself; rows are built when GetAllData runs.
        /// </summary>
        private readonly List<LocalNotSyncedItem> localNotSyncedItems;

        public LocalNotSyncedItemsVisitable(List<LocalNotSyncedItem> localNotSyncedItems)
        {
            this.localNotSyncedItems = localNotSyncedItems;
        }

        public string TableHeader => Resources.UnsyncedItems;

        public List<string> Headers => new List<string>
        {
            Resources.UnsyncedItemNameHeader,
            Resources.UnsyncedItemPathHeader,
            Resources.UnsyncedItemLastModifiedDateHeader
        };

        public List<string>[] GetAllData()
        {
            // A default (unset) modification time becomes an empty cell. Any other value is
            // converted from UTC to local time and formatted in the current culture.
            return localNotSyncedItems
                .Select(item => new List<string>
                {
                    item.Name,
                    item.Path,
                    item.LastModifiedDateUtc == default ? string.Empty : item.LastModifiedDateUtc.ToLocalTime().ToString()
                })
                .ToArray();
        }

        /// <summary>
        /// Returns the CSV built by the visitor from this table.
        /// </summary>
        public string Accept(CSVWritingVisitor visitor)
        {
            return visitor.Visit(this);
        }
    }
}

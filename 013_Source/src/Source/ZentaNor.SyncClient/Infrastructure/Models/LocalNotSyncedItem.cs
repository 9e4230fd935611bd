using System;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Infrastructure.Models
{
    /// <summary>
    /// A local item that ndSync does not synchronize: a tracked item that is not synchronized, an item suppressed
    /// because of its too long path, or an item found on disk with a too long path.
    /// </summary>
    public class LocalNotSyncedItem
    {
        public LocalNotSyncedItem(SyncItem notSyncedItem)
            : this(notSyncedItem.LocalName, notSyncedItem.LocalPath, notSyncedItem.LastModifiedDateUtc)
        {
        }

        public LocalNotSyncedItem(string name, string path, DateTime lastModifiedDateUtc)
        {
            Name = name;
            Path = path;
            LastModifiedDateUtc = lastModifiedDateUtc;
        }

        public string Name { get; }

        public string Path { get; }

        public DateTime LastModifiedDateUtc { get; }
    }
}

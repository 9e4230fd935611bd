/*
 * Entity for an item that was not synced for a user, keyed by UserId then Id. Equality and hashing
 * use only Id, so items of two users with the same Id count as equal in sets and dictionaries.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZentaNor.SyncClient.Common.DAL.Models
{
    public class NotSyncedItem : IEquatable<NotSyncedItem>
    {
        [Key]
        [Column(Order = 0)]
        public string UserId { get; set; }

        [Key]
        [Column(Order = 1)]
        public string Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public bool IsContainer { get; set; }
        #region Equality
        /// <summary>
        /// Compares Id only; Name, Path, IsContainer and UserId are ignored.
        /// </summary>
        public bool Equals(NotSyncedItem other)
        {
            return other.Id == this.Id;
        }

        public override int GetHashCode()
        {
            // A null Id hashes to 0, consistent with Equals treating two null Ids as equal.
            return this.Id == null ? 0 : this.Id.GetHashCode();
        }
        #endregion
    }
}

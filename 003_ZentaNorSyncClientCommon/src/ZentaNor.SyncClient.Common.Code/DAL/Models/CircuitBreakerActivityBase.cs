/*
 * Abstract base entity for circuit-breaker activities: one activity on a file or folder, tied to a
 * user, with names, paths, identifiers and when it happened. Entity Framework stores the time as
 * ticks, and the DateTime view is built from them. An optional foreign key links each row to a
 * SyncItem. The two derived entity types share one table, which NdSyncStorage maps on this base.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;

namespace ZentaNor.SyncClient.Common.DAL.Models
{
    /// <summary>
    /// An entity representing a single activity to be recorded.
    /// This class represents all the possible activities, both suspicious and non-suspicious.
    /// </summary>
    public abstract class CircuitBreakerActivityBase
    {
        protected CircuitBreakerActivityBase()
        {
            // Each new activity gets a fresh GUID as its primary key, so callers never need to
            // assign one before adding it.
            UniqueIdentifier = Guid.NewGuid();
        }

        public string UserId { get; set; }

        [Key]
        public Guid UniqueIdentifier { get; set; }

        public CircuitBreakerActivityType Type { get; set; }

        public string Name { get; set; }

        public string PreviousName { get; set; }

        public string Path { get; set; }

        public bool IsFile { get; set; }

        public string EnvelopeId { get; set; }

        public string ParentContainerId { get; set; }

        /// <summary>
        /// The stored column behind OccurrenceDateTimeUtc, which is not mapped itself.
        /// </summary>
        public long OccurrenceDateTimeUtcTicks { get; set; }

        [StringLength(14)]
        public string SyncItemIdentifier { get; set; }

        [NotMapped]
        public DateTime OccurrenceDateTimeUtc
        {
            // The getter always labels the ticks as Utc. The setter copies value.Ticks as they
            // are, without converting, so a value set as local time comes back with the same ticks
            // but Kind Utc.
            get => new DateTime(
                this.OccurrenceDateTimeUtcTicks,
                DateTimeKind.Utc);

            set => this.OccurrenceDateTimeUtcTicks = value.Ticks;
        }

        [ForeignKey("ActivitySyncItem")]
        public Guid? SyncItemKey { get; set; }

        public virtual SyncItem ActivitySyncItem { get; set; }

        /// <summary>
        /// Joins Path and Name with the platform separator, for example "Docs" and "a.txt" give
        /// "Docs\a.txt" on Windows; not mapped, so it cannot be used in LINQ-to-Entities queries.
        /// </summary>
        [NotMapped]
        public string RelativePath => System.IO.Path.Combine(Path, Name);
    }
}

/*
 * Entity Framework model of one synchronized file or container per row, keyed by a Guid and not by
 * UserId. Timestamps are persisted as tick columns and exposed through unmapped UTC DateTime
 * wrappers. The copy constructor carries most fields, including the key, to a new instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Runtime.Serialization;
using ZentaNor.SyncClient.Common.Helpers;

namespace ZentaNor.SyncClient.Common.DAL.Models
{
    public class SyncItem
    {
        /// <summary>
        /// Each new item gets a fresh random Guid key, so two items never collide even for the same
        /// user and path.
        /// </summary>
        public SyncItem()
        {
            Key = Guid.NewGuid();
        }

        /// <summary>
        /// The copy keeps the source's Key, so both objects share one primary key.
        /// CreationDateUtcTicks and MultipartUploadChecksum are not copied and stay at their
        /// defaults. The CircuitBreakerActivities list reference is shared, not cloned. A null
        /// argument throws NullReferenceException.
        /// </summary>
        public SyncItem(SyncItem otherSyncItem)
        {
            Key = otherSyncItem.Key;
            UserId = otherSyncItem.UserId;
            Identifier = otherSyncItem.Identifier;
            EnvelopeId = otherSyncItem.EnvelopeId;
            ParentContainerEnvelopeId = otherSyncItem.ParentContainerEnvelopeId;
            LocalName = otherSyncItem.LocalName;
            NdName = otherSyncItem.NdName;
            LocalPath = otherSyncItem.LocalPath;
            IsContainer = otherSyncItem.IsContainer;
            SyncMod = otherSyncItem.SyncMod;
            IsSynchronized = otherSyncItem.IsSynchronized;
            LastModifiedUtcTicks = otherSyncItem.LastModifiedUtcTicks;
            LastUpdatedUtcTicks = otherSyncItem.LastUpdatedUtcTicks;
            IsLinked = otherSyncItem.IsLinked;
            UnofficialVersionNumber = otherSyncItem.UnofficialVersionNumber;
            UnofficialVersionLastModifiedServerDateUtc = otherSyncItem.UnofficialVersionLastModifiedServerDateUtc;
            UnsyncReason = otherSyncItem.UnsyncReason;
            ModificationSource = otherSyncItem.ModificationSource;
            CircuitBreakerActivities = otherSyncItem.CircuitBreakerActivities;
            ItemHasTooLongName = otherSyncItem.ItemHasTooLongName;
            ItemsTooLongNameIterator = otherSyncItem.ItemsTooLongNameIterator;
        }

        #region Properties

        #region Primary Keys

        /// <summary>
        /// Although it sits under the key region, UserId carries no Key attribute; the primary key
        /// is Key alone.
        /// </summary>
        public string UserId { get; set; }

        [Key]
        public Guid Key { get; set; }

        #endregion

        /// <summary>
        /// StringLength caps Identifier at 14 characters for column size and validation.
        /// </summary>
        [StringLength(14)]
        public string Identifier { get; set; }

        public string EnvelopeId { get; set; }

        public string LocalName { get; set; }

        public string NdName { get; set; }

        public string LocalPath { get; set; }

        public string ParentContainerEnvelopeId { get; set; }

        public bool IsContainer { get; set; }

        public long SyncMod { get; set; }

        public bool IsSynchronized { get; set; }

        public long LastModifiedUtcTicks { get; set; }

        /// <summary>
        /// Represents local item last time modification
        /// </summary>
        [NotMapped]
        public DateTime LastModifiedDateUtc
        {
            // The getter labels the stored ticks as UTC. The setter stores value.Ticks whatever
            // the value's Kind is, so a local time is saved unconverted. Stored ticks of 0 read
            // back as DateTime.MinValue.
            get => new DateTime(LastModifiedUtcTicks, DateTimeKind.Utc);
            set => LastModifiedUtcTicks = value.Ticks;
        }

        public long LastUpdatedUtcTicks { get; set; }

        /// <summary>
        /// Represents local item last time change
        /// </summary>
        [NotMapped]
        public DateTime LastUpdatedDateUtc
        {
            // Same tick round trip as LastModifiedDateUtc. The setter does not convert non-UTC
            // input.
            get => new DateTime(LastUpdatedUtcTicks, DateTimeKind.Utc);
            set => LastUpdatedUtcTicks = value.Ticks;
        }

        /// <summary>
        /// Local item creation date time
        /// </summary>
        public long? CreationDateUtcTicks { get; set; }

        /// <summary>
        /// Represents local item creation date time
        /// </summary>
        [NotMapped]
        public DateTime? CreationDateUtc
        {
            // Null ticks read as null and a null value writes null ticks, so an unknown creation
            // time survives a round trip.
            get => CreationDateUtcTicks.HasValue
                ? new DateTime(CreationDateUtcTicks.Value, DateTimeKind.Utc)
                : (DateTime?)null;
            set => CreationDateUtcTicks = value?.Ticks;
        }

        public bool IsLinked { get; set; }

        public int? UnofficialVersionNumber { get; set; }

        public DateTime? UnofficialVersionLastModifiedServerDateUtc { get; set; }

        public bool ItemHasTooLongName { get; set; }

        public int? ItemsTooLongNameIterator { get; set; }

        /// <summary>
        /// IgnoreDataMember keeps this out of data-contract serialization; Entity Framework still
        /// maps it.
        /// </summary>
        [IgnoreDataMember]
        public UnsyncReasonEntity UnsyncReason { get; set; }

        public ModificationSourceEntity ModificationSource { get; set; }

        public string MultipartUploadChecksum { get; set; }

        /// <summary>
        ///     This property is required for correct and check of how many activities was triggered for this particular item
        /// </summary>
        [IgnoreDataMember]
        [InverseProperty(nameof(CircuitBreakerActivityBase.ActivitySyncItem))]
        public virtual IList<CircuitBreakerActivityBase> CircuitBreakerActivities { get; set; }

        #endregion

        #region Calculated properties

        /// <summary>
        ///     Indicates that item is the shortcut
        /// </summary>
        [NotMapped]
        public bool IsShortcut => !IsContainer && EnvironmentHelper.IsShortcut(LocalName);

        /// <summary>
        /// Path.Combine joins LocalPath and LocalName. An empty LocalPath gives just LocalName, and
        /// a rooted LocalName replaces LocalPath entirely. A null in either throws
        /// ArgumentNullException.
        /// </summary>
        [NotMapped]
        public string RelativePath => Path.Combine(LocalPath, LocalName);

        #endregion
    }
}

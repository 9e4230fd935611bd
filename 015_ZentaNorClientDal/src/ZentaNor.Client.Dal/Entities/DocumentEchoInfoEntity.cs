/*
 * Stores the local echo record of a server document, keyed by its local file name. It holds
 * references to the document's server-side info and its MIP policy info, plus version, state,
 * backup and lock data, with all times kept as UTC ticks. Modified and Accessed are unstored
 * properties that convert these ticks to and from local time.
 */
using System;
using LiteDB;
using ZentaNor.Client.Dal.Enums;

namespace ZentaNor.Client.Dal.Entities
{
    public class DocumentEchoInfoEntity
    {
        [BsonId]
        public string LocalFileName { get; set; }

        public string DocumentId { get; set; }

        public string UserId { get; set; }

        /// <summary>
        /// Both references are stored as ids only, and reads fill them only after Include on each
        /// member.
        /// </summary>
        [BsonRef(DatabaseCollectionNames.NdDocumentEchoInfoes)]
        public NdDocumentEchoInfoEntity NdDocumentEchoInfoEntity { get; set; }

        [BsonRef(DatabaseCollectionNames.MipPolicyInfoes)]
        public MipPolicyInfoEntity MipInfoEntity { get; set; }

        public long ModifiedUtcTicks { get; set; }

        public long AccessedUtcTicks { get; set; }

        public int Version { get; set; }

        public string VersionLabel { get; set; }

        public FileState State { get; set; }

        public ConflictedStampLocation ConflictedStampLocation { get; set; }

        public string CreatedBy { get; set; }

        public long WriteTimeTicks { get; set; }

        public long BackupWriteTicks { get; set; }

        public string BackupFileName { get; set; }

        public bool? IsOfficialVersion { get; set; }

        public bool IsEcho { get; set; }

        public string ContentTag { get; set; }

        public string MatchChecksum { get; set; }

        public bool IsLockedByIndependentProcess { get; set; }

        public bool IsFileDeletedByDLP { get; set; }

        [BsonIgnore]
        public DateTime Modified
        {
            // The stored ticks are read as UTC and returned as local time, so 12:00 UTC reads back
            // as 14:00 in a UTC+2 zone.
            get => new DateTime(ModifiedUtcTicks, DateTimeKind.Utc).ToLocalTime();
            // The value is converted to UTC before its ticks are stored, and ToUniversalTime
            // treats a value of kind Unspecified as local time.
            set => ModifiedUtcTicks = value.ToUniversalTime().Ticks;
        }

        [BsonIgnore]
        public DateTime Accessed
        {
            get => new DateTime(AccessedUtcTicks, DateTimeKind.Utc).ToLocalTime();
            set => AccessedUtcTicks = value.ToUniversalTime().Ticks;
        }
    }
}

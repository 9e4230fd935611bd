/*
 * Stores the save and backup status of one document version for a user, with the upload failure
 * reason and a multipart upload cleanup key. Its Guid id is generated on insert, and its times are
 * UTC ticks.
 */
using System;
using LiteDB;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Dal.Entities
{
    public class DocumentVersionStatusEntity
    {
        [BsonId(true)]
        public Guid Id { get; set; }

        public string DocumentId { get; set; }

        /// <summary>
        /// This is a reference into DocumentStatus, filled only after Include on this member.
        /// </summary>
        [BsonRef(DatabaseCollectionNames.DocumentStatus)]
        public DocumentStatusEntity DocumentStatus { get; set; }

        public int VersionNumber { get; set; }

        public string VersionLabel { get; set; }

        public string UserId { get; set; }

        public string Extension { get; set; }

        public long UpdatedUtcTicks { get; set; }

        public SaveStatus SaveStatus { get; set; }

        public long SaveStatusUtcTicks { get; set; }

        public long BackupStatusUtcTicks { get; set; }

        public string BackupStatusDescription { get; set; }

        public UploadFailureReason UploadFailureReason { get; set; }

        public string MultipartUploadCleanupKey { get; set; }
    }
}

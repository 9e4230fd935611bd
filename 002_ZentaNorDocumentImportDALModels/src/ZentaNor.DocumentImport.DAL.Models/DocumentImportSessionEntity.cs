/*
 * LiteDB document for one import session: its owning user, destination identifiers, optional
 * queued time, file and folder totals, lifecycle state, report folder, attempt count and profile
 * attributes. File and folder entries refer to a session by their ImportSessionId.
 * SessionItemsStorage and ShouldBeDeleted are plain flags set by callers.
 */
using System;
using System.Collections.Generic;
using LiteDB;

namespace ZentaNor.DocumentImport.DAL.Models
{
    public class DocumentImportSessionEntity : IEntity
    {
        [BsonId]
        public Guid Id { get; set; }
        /// <summary>
        /// Get-only and created empty, so callers append errors rather than replace the list; this
        /// matches the get-only Errors in IEntity.
        /// </summary>
        public IList<ImportError> Errors { get; } = new List<ImportError>();
        public string UserId { get; set; }
        public bool IsActive { get; set; }
        public string DestinationId { get; set; }
        public int DestinationType { get; set; }
        public string DestinationName { get; set; }
        public string DestinationCabinetId { get; set; }
        public string DestinationRepositoryId { get; set; }
        public DateTime? QueuedDateUtc { get; set; }
        public int TotalNumberOfFiles { get; set; }
        public int TotalNumberOfFolders { get; set; }
        public Enumerations.SessionState State { get; set; }
        public string ReportsFolderPath { get; set; }
        public int Attempt { get; set; }
        public DateTime UpdatedUtc { get; set; }
        /// <summary>
        /// Unlike Errors, this list and the report list below start null until assigned.
        /// </summary>
        public List<ProfileAttribute> ProfileAttributes { get; set; }
        public Enumerations.SessionItemsStorage SessionItemsStorage { get; set; }
        public bool ShouldBeDeleted { get; set; }
        public List<DocumentImportSessionReportRecord> DocumentImportSessionReport { get; set; }
    }
}

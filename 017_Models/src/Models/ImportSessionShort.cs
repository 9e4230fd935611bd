/*
 * Session-level data without the item tree: destination, owner, queue time, totals, state, active
 * flag, profile attributes and report output. ImportSession extends it with RootItems.
 */
using System;
using System.Collections.Generic;
using ZentaNor.DocumentImport.Contracts.Enumerations;

namespace ZentaNor.DocumentImport.Contracts.Models
{
    public class ImportSessionShort
    {
        public Guid SessionId { get; set; }

        public string UserId { get; set; }

        public string DestinationId { get; set; }

        public int DestinationType { get; set; }

        public string DestinationCabinetId { get; set; }

        public string DestinationName { get; set; }

        /// <summary>
        /// Nullable, so it holds null when no queue time has been set.
        /// </summary>
        public DateTime? QueuedDateUtc { get; set; }

        public int TotalNumberOfFiles { get; set; }

        public int TotalNumberOfFolders { get; set; }

        /// <summary>
        /// Defaults to ReadyToUpload, which has the value 0.
        /// </summary>
        public ImportSessionState SessionState { get; set; }

        public bool IsActive { get; set; }

        public List<DocumentImportProfileAttribute> ProfileAttributes { get; set; }
        
        public string ReportsFolderPath { get; set; }

        public List<ImportSessionReportRecord> ImportSessionReport { get; set; }
    }
}

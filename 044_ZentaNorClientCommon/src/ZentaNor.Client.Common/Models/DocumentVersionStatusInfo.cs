/*
 * Per-version status of a document: envelope, extension, number, local ticks, save status, backup
 * file and optional last upload time.
 */
using System;

namespace ZentaNor.Client.Common.Models
{
    public class DocumentVersionStatusInfo
    {
        public string EnvelopeId { get; set; }
        public string Extension { get; set; }
        public int VersionNumber { get; set; }
        public long LocalTicks { get; set; }
        public SaveStatus SaveStatus { get; set; }
        public DateTime? LastUploadDate { get; set; }
        public string BackupFileName { get; set; }
    }
}

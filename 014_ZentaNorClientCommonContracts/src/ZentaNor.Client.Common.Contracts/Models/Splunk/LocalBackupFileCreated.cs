/*
 * Describes a locally created backup file by envelope, document and optional version. FileType
 * defaults to the name of BackupFileType.Document.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    public class LocalBackupFileCreated
    {
        public string EnvelopeId { get; set; }
        public string DocumentId { get; set; }
        public int? Version { get; set; }
        public string FileType { get; set; } = BackupFileType.Document.ToString();
        public string AttachmentType { get; set; }
    }
}

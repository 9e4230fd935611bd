using System;

namespace ZentaNor.Client.Common.Contracts.Models
{
    /// <summary>
    /// Upload state of one local document version in an envelope; the failure reason and cleanup
    /// key describe a failed multipart upload.
    /// </summary>
    public class DocumentVersionStatusInfo
    {        
        public string EnvelopeId { get; set; }
        public string Extension { get; set; }
        public int VersionNumber { get; set; }

        /// <summary>
        /// Alphanumeric version value for display
        /// </summary>
        public string VersionLabel { get; set; }
        public long LocalTicks { get; set; }
        public SaveStatus SaveStatus { get; set; }
        /// <summary>
        /// Null when no upload date is known.
        /// </summary>
        public DateTime? LastUploadDate { get; set; }
        public string BackupFileName { get; set; }

        /// <summary>
        /// Enum value со способом загрузки. 
        /// В кейсах с ошибкой при загрузке версии документа
        /// позволяет сделать вывод о том как реализован функционал
        /// multipartUpload или singleUpload.
        /// </summary>
        public UploadFailureReason UploadFailureReason { get; set; }

        /// <summary>
        /// Id загрузки для 'обрыва' мультипартной зазгрузки, 
        /// зачищает s3 object от партиций загружаемого объекта.
        /// </summary>
        public string MultipartUploadCleanupKey { get; set; }
    }
}

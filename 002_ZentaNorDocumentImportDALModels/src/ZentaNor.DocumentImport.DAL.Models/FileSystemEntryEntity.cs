/*
 * LiteDB document for one file or folder in an import session, linked to the session by
 * ImportSessionId and to a parent entry by the optional ParentId. It carries name, path,
 * extension, size and folder flag, optional file and email metadata, destination identifiers, the
 * import state, error code, file count and retry bookkeeping. Unlike the session entity, Errors
 * and ManualRetryInfo are settable and start non-null.
 */
using System;
using System.Collections.Generic;
using LiteDB;
using ZentaNor.DocumentImport.DAL.Models.Enumerations;

namespace ZentaNor.DocumentImport.DAL.Models
{
    public class FileSystemEntryEntity : IEntity
    {
        [BsonId]
        public Guid Id { get; set; }

        public IList<ImportError> Errors { get; set; } = new List<ImportError>();

        public string UserId { get; set; }

        public Guid? ParentId { get; set; }

        public Guid ImportSessionId { get; set; }

        public string Path { get; set; }

        public string SanitizedName { get; set; }

        public string Extension { get; set; }

        public bool IsFolder { get; set; }

        public long Size { get; set; }

        public FileProperties FileProperties { get; set; }

        public EmailProperties EmailProperties { get; set; }

        public string EnvelopeId { get; set; }

        public string DocumentId { get; set; }

        public bool? IsEnvelopeCreated { get; set; }

        public ImportEntryState State { get; set; }

        public int ErrorCode { get; set; }

        public int FilesCount { get; set; }

        public int Attempt { get; set; }

        public DateTime UpdatedUtc { get; set; }

        public ManualRetryInfo ManualRetryInfo { get; set; } = new ManualRetryInfo();
    }
}

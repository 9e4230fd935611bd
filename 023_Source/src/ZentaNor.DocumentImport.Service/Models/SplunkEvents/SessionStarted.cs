/*
 * Event payload for a started session with folder and file counts and total size; EventName is
 * read-only and equals the class name.
 */
namespace ZentaNor.DocumentImport.Models.SplunkEvents
{
    using System;

    public class SessionStarted
    {
        public string EventName { get; } = nameof(SessionStarted);

        public string UserId { get; set; }

        public Guid SessionId { get; set; }

        public int FoldersCount { get; set; }

        public int FilesCount { get; set; }

        public long TotalSize { get; set; }

        public DateTime Timestamp { get; set; }
    }
}

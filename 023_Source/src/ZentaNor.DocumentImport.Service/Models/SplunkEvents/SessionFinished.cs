/*
 * Event payload for a finished import session: user, session, folder and file counts including
 * failed and cancelled files, total size and timestamp. EventName is read-only and always equals
 * the class name.
 */
namespace ZentaNor.DocumentImport.Models.SplunkEvents
{
    using System;

    public class SessionFinished
    {
        public string EventName { get; } = nameof(SessionFinished);

        public string UserId { get; set; }

        public Guid SessionId { get; set; }

        public int FoldersCount { get; set; }

        public int FilesCount { get; set; }

        public int FailedFilesCount { get; set; }

        public int CancelledFilesCount { get; set; }

        public long TotalSize { get; set; }

        public DateTime Timestamp { get; set; }
    }
}

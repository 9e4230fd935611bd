/*
 * Carries the log and sync-session retention settings for the retention page. The constructor only
 * passes the storage service to the base, so every setting stays at its default until the caller
 * assigns it.
 */
using ZentaNor.LDService.Dashboard.Services;
using System;

namespace ZentaNor.LDService.Dashboard.Models
{
    public class LogRetentionPageModel : BasePageModel
    {
        public LogRetentionPageModel(IStorageService storageService)
            : base(storageService)
        {
        }
        public bool EnableLogsRetention { get; set; }

        public int SyncSessionsRetentionPeriod { get; set; }

        public int SyncSessionsRetentionAmount { get; set; }

        public int LogsRetentionPeriod { get; set; }

        public int LogsRetentionAmount { get; set; }

        public TimeSpan LogsCleaningScheduleTime { get; set; }

        public TimeSpan SyncSessionsCleaningScheduleTime { get; set; }
    }
}

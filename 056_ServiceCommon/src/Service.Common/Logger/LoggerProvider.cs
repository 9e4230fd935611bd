/*
 * Provides four named NLog loggers, each fetched once when the provider is built. Default is a
 * single shared instance created with the class, so callers going through it get the same logger
 * objects.
 */
using NLog;

namespace ZentaNor.LDService.Common.Logger
{
    public class LoggerProvider : ILoggerProvider
    {
        public const string JobsLoggerName = "Jobs";
        public const string DashboardLoggerName = "Dashboard";
        public const string SyncServiceLoggerName = "SyncService";
        public const string AuditLoggerName = "Audit";

        public static ILoggerProvider Default { get; } = new LoggerProvider();

        public ILogger Jobs { get; } = LogManager.GetLogger(JobsLoggerName);

        public ILogger Dashboard { get; } = LogManager.GetLogger(DashboardLoggerName);

        public ILogger SyncService { get; } = LogManager.GetLogger(SyncServiceLoggerName);

        public ILogger Audit { get; } = LogManager.GetLogger(AuditLoggerName);
    }
}

/*
 * Exposes four separate NLog loggers, one per logging area of the service.
 */
using NLog;

namespace ZentaNor.LDService.Common.Logger
{
    public interface ILoggerProvider
    {
        ILogger Jobs { get; }

        ILogger Dashboard { get; }

        ILogger SyncService { get; }

        ILogger Audit { get; }
    }
}

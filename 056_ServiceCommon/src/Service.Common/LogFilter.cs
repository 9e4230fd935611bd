using System.Collections.Generic;

namespace ZentaNor.LDService.Common
{
    /// <summary>
    /// Levels and sources (logger names) of the log records to show; null means all.
    /// </summary>
    public class LogFilter
    {
        public LogFilter(List<string> logLevels, List<string> logSources)
        {
            LogLevels = logLevels;
            LogSources = logSources;
        }

        public List<string> LogLevels { get; }

        public List<string> LogSources { get; }
    }
}

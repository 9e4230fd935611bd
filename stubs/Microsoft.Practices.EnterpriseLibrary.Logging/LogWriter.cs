// Stand-in for Enterprise Library's LogWriter and LogWriterFactory (Microsoft.Practices.EnterpriseLibrary.Logging). The
// writing is handed on to NLog: each category of an entry is an NLog logger of that name, so the application's NLog
// configuration routes the categories to its targets; the extended properties go with the event as its properties.
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using NLog;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogWriter
    {
        /// <summary>The category of an entry that names none.</summary>
        public const string DefaultCategory = "General";

        public void Write(LogEntry log)
        {
            var categories = log.Categories.Count == 0 ? new[] { DefaultCategory } : (System.Collections.Generic.IEnumerable<string>)log.Categories;
            foreach (var category in categories)
            {
                var logEvent = new LogEventInfo(LogLevel.Info, category, log.Message);
                foreach (var property in log.ExtendedProperties)
                {
                    logEvent.Properties[property.Key] = property.Value;
                }

                LogManager.GetLogger(category).Log(logEvent);
            }
        }
    }

    public class LogWriterFactory
    {
        public LogWriterFactory()
        {
        }

        public LogWriterFactory(IConfigurationSource configurationSource)
        {
        }

        public LogWriter Create() => new LogWriter();
    }
}

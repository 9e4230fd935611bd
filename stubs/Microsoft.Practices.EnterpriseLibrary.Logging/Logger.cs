// Stand-in for Enterprise Library's Logger (Microsoft.Practices.EnterpriseLibrary.Logging): the static entry point that
// writes through the LogWriter set for the application (a plain one until one is set).
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public static class Logger
    {
        private static LogWriter writer;

        /// <summary>
        /// When no writer is set, this stub builds a default one, whereas Enterprise Library
        /// throws.
        /// </summary>
        public static LogWriter Writer => writer ?? (writer = new LogWriterFactory().Create());

        public static void SetLogWriter(LogWriter logWriter, bool throwIfSet = true)
        {
            if (writer != null && throwIfSet)
            {
                throw new InvalidOperationException("The log writer is already set.");
            }

            writer = logWriter;
        }

        public static void Write(LogEntry log) => Writer.Write(log);

        public static void Write(object message, string category) =>
            Write(new LogEntry { Message = message?.ToString(), Categories = { category } });
    }
}

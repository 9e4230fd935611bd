using System;

namespace ZentaNor.Logger
{
    /// <summary>
    /// The logger that the components get injected; LoggingModule gives each consumer
    /// a LoggerProxy named after the consumer's type.
    /// </summary>
    public interface ILogger
    {
        void Trace(object value);

        void Debug(object value);

        void Info(object value);

        void Error(object value);

        void Error(Exception exception, string message);
    }
}

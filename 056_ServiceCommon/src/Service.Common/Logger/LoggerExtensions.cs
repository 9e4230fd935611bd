/*
 * NLog extension methods that attach context properties to each event before logging it. Both
 * shorter Log overloads route to the full overload, which sets CabinetId and DocumentId every
 * time, storing null when no value is given. LogAuditAction always logs at Info with UserName and
 * EventType.
 */
using System;
using NLog;

namespace ZentaNor.LDService.Common
{
    /// <summary>
    /// Writes log events with the cabinet and document they concern (the CabinetId and DocumentId columns of the Logs table)
    /// and audit events with the user who did the action.
    /// </summary>
    public static class LoggerExtensions
    {
        /// <summary>
        /// Keys under which these values are stored in LogEventInfo.Properties.
        /// </summary>
        public const string CabinetIdProperty = "CabinetId";
        public const string DocumentIdProperty = "DocumentId";
        public const string UserNameProperty = "UserName";
        public const string EventTypeProperty = "EventType";

        public static void Log(this ILogger logger, string cabinetId, string objectId = null, LogLevel logLevel = null, string message = null)
        {
            Log(logger, cabinetId, objectId, logLevel, null, message);
        }

        public static void Log(this ILogger logger, string cabinetId, LogLevel logLevel, string message)
        {
            Log(logger, cabinetId, null, logLevel, null, message);
        }

        public static void Log(this ILogger logger, string cabinetId, string objectId, LogLevel logLevel, Exception exception, string message)
        {
            // A null level falls back to Info, so the shorter overloads can pass their null
            // defaults. The exception travels on the event rather than inside the message text.
            var logEvent = new LogEventInfo(logLevel ?? LogLevel.Info, logger.Name, message) { Exception = exception };
            logEvent.Properties[CabinetIdProperty] = cabinetId;
            logEvent.Properties[DocumentIdProperty] = objectId;
            logger.Log(logEvent);
        }

        public static void LogAuditAction(this ILogger logger, string userName, string eventType, string message)
        {
            var logEvent = new LogEventInfo(LogLevel.Info, logger.Name, message);
            logEvent.Properties[UserNameProperty] = userName;
            logEvent.Properties[EventTypeProperty] = eventType;
            logger.Log(logEvent);
        }
    }
}

/*
 * Declares helpers that create and write Enterprise Library LogEntry objects. It also declares a
 * generic method that turns a sequence of objects into one extended-properties dictionary, using a
 * property function for each item and a key format string.
 */
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IActionLoggerHelper
    {
        void Log(LogEntry logEntry, bool actionFromExceptionLog = false);

        LogEntry CreateLogEntry(string message);

        IDictionary<string, object> PrepareForLogExtendedProperties<T>(IEnumerable<T> values,
            Func<T, IDictionary<string, object>> getPropertiesFunc, string valueKeyFormat)
            where T : class;
    }
}

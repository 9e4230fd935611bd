/*
 * Writes action log entries through the Enterprise Library static logger under the "Action"
 * category, and flattens per-item property dictionaries into numbered string properties for such
 * entries. Write failures go to an exception logger resolved from the injection container, unless
 * the caller marks the entry as coming from exception logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class ActionLoggerHelper : IActionLoggerHelper
    {
        private const string LogCategory = "Action";
        private const char ActivityPropertiesSeparator = ' ';

        /// <summary>
        /// Resolved lazily, so the container is consulted only when a write first fails.
        /// </summary>
        private readonly Lazy<IExceptionLogger> exceptionLogger =
            new Lazy<IExceptionLogger>(() => InjectionContainer.Current.Resolve<IExceptionLogger>());

        public void Log(LogEntry logEntry, bool actionFromExceptionLog = false)
        {
            try
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(logEntry);
            }
            catch (Exception e)
            {
                // When the flag is set, a failing write is swallowed and nothing is reported back
                // to the exception logger.
                if (!actionFromExceptionLog)
                {
                    exceptionLogger.Value.Log(e, true, false);
                }
            }
        }

        public LogEntry CreateLogEntry(string message)
        {
            return new LogEntry
            {
                Message = message,
                Categories = {LogCategory}
            };
        }

        public IDictionary<string, object> PrepareForLogExtendedProperties<T>(
            IEnumerable<T> values,
            Func<T, IDictionary<string, object>> getPropertiesFunc,
            string valueKeyFormat) where T : class
        {
            // Numbering starts at 1, so format "Item{0}" with two values gives keys "Item1" and
            // "Item2". A format that yields the same key twice makes ToDictionary throw.
            return values
                .Select((value, index) => new
                {
                    Index = index + 1,
                    Properties = getPropertiesFunc(value)
                })
                .ToDictionary(
                    indexedValueProperties => string.Format(valueKeyFormat, indexedValueProperties.Index),
                    indexedValueProperties => (object) GetPropertiesRepresentation(indexedValueProperties.Properties));
        }

        private static string GetPropertiesRepresentation(IDictionary<string, object> objectProperties)
        {
            // Each pair becomes "[Key: Value]". Joined with the space separator, this gives e.g.
            // "[Id: 5] [Name: A]".
            return objectProperties
                .Select(objectProperty => string.Format("[{0}: {1}]", objectProperty.Key, objectProperty.Value))
                .Join(ActivityPropertiesSeparator);
        }
    }
}

/*
 * Writes circuit breaker messages through actionLoggerHelper, optionally attaching the fields of
 * one or more activities as extended properties on the log entry. All three Log overloads create
 * an entry from the message and pass it to the helper with false as the second argument. With a
 * single activity, its fields are added under fixed keys. With many activities, the helper groups
 * each activity's fields using the "Activity {0}" key format before they are copied onto the
 * entry.
 */
using Microsoft.Practices.EnterpriseLibrary.Logging;
using ZentaNor.SyncClient.Common.DAL.Models;
using System;
using System.Collections.Generic;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class CircuitBreakerLogger : ICircuitBreakerLogger
    {
        /// <summary>
        /// Passed to PrepareForLogExtendedProperties as the key format for each activity in the
        /// multi-activity overload.
        /// </summary>
        private const string ActivitylogKeyFormat = "Activity {0}";
        private const string RelativePathFormat = "RelativePath";
        private const string PreviousNameFormat = "PreviousName";
        private const string EnvelopeIdFormat = "EnvelopeId";
        private const string ParentContainerIdFormat = "ParentContainerId";
        private const string IsFileFormat = "IsFile";
        private const string TypeFormat = "Type";
        private const string OccurrenceDateTimeUtcFormat = "OccurrenceDateTimeUtc";

        private readonly IActionLoggerHelper actionLoggerHelper;

        public CircuitBreakerLogger(IActionLoggerHelper actionLoggerHelper)
        {
            this.actionLoggerHelper = actionLoggerHelper;
        }

        public void Log(string message)
        {
            this.actionLoggerHelper.Log(this.actionLoggerHelper.CreateLogEntry(message), false);
        }

        public void Log(string message, CircuitBreakerActivityBase activity)
        {
            var logEntry = this.actionLoggerHelper.CreateLogEntry(message);
            ExtendLogPropertiesWithCircuitBreakerActivityProperties(logEntry, activity);
            this.actionLoggerHelper.Log(logEntry, false);
        }

        public void Log(string message, IEnumerable<CircuitBreakerActivityBase> circuitBreakerActivities)
        {
            var logEntry = this.actionLoggerHelper.CreateLogEntry(message);

            // GetActivityProperties is handed to the helper as the per-activity converter. Each
            // resulting key and value is then added to the entry, and Add on the extended
            // properties dictionary throws if the same key appears twice.
            var activities = this.actionLoggerHelper.PrepareForLogExtendedProperties(circuitBreakerActivities, GetActivityProperties, ActivitylogKeyFormat);

            foreach (var activityAnalytics in activities)
            {
                logEntry.ExtendedProperties.Add(activityAnalytics.Key, activityAnalytics.Value);
            }

            this.actionLoggerHelper.Log(logEntry, false);
        }

        private static void ExtendLogPropertiesWithCircuitBreakerActivityProperties(LogEntry logEntry, CircuitBreakerActivityBase activity)
        {
            // When either argument is null, the entry is logged without any activity fields.
            if (logEntry == null || activity == null)
            {
                return;
            }

            var logEntryExtendedProperties = logEntry.ExtendedProperties;
            var activityProperties = GetActivityProperties(activity);
            foreach (KeyValuePair<string, object> activityProperty in activityProperties)
            {
                logEntryExtendedProperties.Add(activityProperty.Key, activityProperty.Value);
            }
        }

        /// <summary>
        /// The four string fields are added only inside IsNullOrWhitespaceCheck callbacks, so any
        /// of them may be absent from the result. IsFile, Type and OccurrenceDateTimeUtc are always
        /// added.
        /// </summary>
        private static IDictionary<string, object> GetActivityProperties(CircuitBreakerActivityBase activity)
        {
            var activityProperties = new Dictionary<string, object>();
            activity.RelativePath.IsNullOrWhitespaceCheck(relativePath => activityProperties.Add(RelativePathFormat, relativePath));
            activity.PreviousName.IsNullOrWhitespaceCheck(previousName => activityProperties.Add(PreviousNameFormat, previousName));
            activity.EnvelopeId.IsNullOrWhitespaceCheck(envelopeId => activityProperties.Add(EnvelopeIdFormat, envelopeId));
            activity.ParentContainerId.IsNullOrWhitespaceCheck(parentContainerId => activityProperties.Add(ParentContainerIdFormat, parentContainerId));
            activityProperties.Add(IsFileFormat, activity.IsFile);
            activityProperties.Add(TypeFormat, activity.Type);
            activityProperties.Add(OccurrenceDateTimeUtcFormat, activity.OccurrenceDateTimeUtc);
            return activityProperties;
        }

    }
}

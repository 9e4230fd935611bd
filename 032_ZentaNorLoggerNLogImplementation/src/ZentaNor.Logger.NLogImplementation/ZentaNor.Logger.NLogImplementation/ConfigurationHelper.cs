/*
 * Sets one level range on the active NLog rules, optionally filtered by a predicate, then
 * refreshes loggers that already exist.
 */
using System;
using System.Linq;
using NLog;
using NLog.Config;

namespace ZentaNor.Logger.NLogImplementation
{
    public static class ConfigurationHelper
    {
        public static void SetLoggingLevels(LogLevel minLevel, LogLevel maxLevel, Func<LoggingRule, bool> ruleFilter = null)
        {
            // With a null filter, every rule is changed.
            foreach (var rule in LogManager.Configuration.LoggingRules.Where(r => ruleFilter?.Invoke(r) ?? true))
            {
                rule.SetLoggingLevels(minLevel, maxLevel);
            }

            // Loggers created earlier keep their old levels until reconfigured here.
            LogManager.ReconfigExistingLoggers();
        }
    }
}

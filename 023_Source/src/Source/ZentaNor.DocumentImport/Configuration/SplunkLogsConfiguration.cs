/*
 * Settings for sending logs to Splunk: on by default, with a 30-minute timer and a queue threshold
 * of 10.
 */
using System;

namespace ZentaNor.DocumentImport.Configuration
{
    [ConfigurationSectionName("SplunkLogs")]
    internal class SplunkLogsConfiguration : ConfigurationBase
    {
        public bool LogToSplunk { get; set; } = true;

        public TimeSpan TimerInterval { get; set; } = TimeSpan.FromMinutes(30);

        public int QueueThreshold { get; set; } = 10;
    }
}

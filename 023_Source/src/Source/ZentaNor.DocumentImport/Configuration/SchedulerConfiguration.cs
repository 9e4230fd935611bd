/*
 * Binds the scheduler worker count from the Scheduler section; it is three when not configured.
 */
using ZentaNor.DocumentImport.Interfaces;

namespace ZentaNor.DocumentImport.Configuration
{
    [ConfigurationSectionName("Scheduler")]
    internal class SchedulerConfiguration : ConfigurationBase, ISchedulerConfiguration
    {
        public int WorkerCount { get; set; } = 3;
    }
}

/*
 * Retry limits for jobs, 3 automatic and 2 manual by default, plus nested purge settings that are
 * never null by default.
 */
namespace ZentaNor.DocumentImport.Configuration
{
    [ConfigurationSectionName("Jobs")]
    internal class JobsConfiguration : ConfigurationBase
    {
        public int RetryAttempts { get; set; } = 3;

        public int ManualRetryAttempts { get; set; } = 2;

        public PurgeDocumentsConfiguration PurgeDocuments { get; set; } = new PurgeDocumentsConfiguration();
    }
}

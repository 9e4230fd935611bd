/*
 * Batch sizes and worker count for purging. The reader binds them as the nested PurgeDocuments key
 * of the jobs section.
 */
namespace ZentaNor.DocumentImport.Configuration
{
    [ConfigurationSectionName("PurgeDocuments")]
    internal class PurgeDocumentsConfiguration : ConfigurationBase
    {
        public int GetSessionsBatchSize { get; set; } = int.MaxValue;

        public int GetDocumentsBatchSize { get; set; } = 20;

        public int WorkersCount { get; set; } = 1;
    }
}

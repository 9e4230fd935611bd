/*
 * Settings for computing content checksums: the algorithm, case sensitivity, and an output format
 * that defaults to Base64.
 */
using ZentaNor.Checksum.Enumerations;

namespace ZentaNor.DocumentImport.Configuration
{
    [ConfigurationSectionName("ContentHash")]
    internal class ContentHashConfiguration : ConfigurationBase
    {
        public ChecksumAlgorithm Algorithm { get; set; }

        public bool CaseSensitive { get; set; }

        public OutputStringFormat OutputFormat { get; set; } = OutputStringFormat.Base64;
    }
}

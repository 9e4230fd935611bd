/*
 * Records one timed step for a benchmark: the place and action, the document, version, envelope
 * and repository, a UTC tick timestamp, and whether the echoing client was enabled.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    public class TimeBenchmarkContent
    {
        public string Place { get; set; }

        public string DocumentId { get; set; }

        public int? DocumentVersion { get; set; }

        public string EnvelopeId { get; set; }

        public string Action { get; set; }

        public long UtcTicks { get; set; }

        public bool IsEchoingClientEnabled { get; set; }

        public string RepositoryId { get; set; }
    }
}

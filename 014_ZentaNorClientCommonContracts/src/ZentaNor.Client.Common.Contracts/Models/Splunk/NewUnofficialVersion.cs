/*
 * Logs the creation of an unofficial version: envelope ID, created and source version strings, and
 * the operation status.
 */
using ZentaNor.Rest.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    public class NewUnofficialVersion
    {
        public string EnvelopeId { get; set; }
        public string CreatedVersion { get; set; }
        public string SourceVersion { get; set; }
        public OperationStatus OperationStatus { get; set; }
    }
}

/*
 * Logs a failed shell deletion by envelope ID, optional version number and operation status.
 */
using ZentaNor.Rest.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    public class ShellDeletionFailure
    {
        public string EnvelopeId { get; set; }
        public int? VersionNumber { get; set; }
        public OperationStatus OperationStatus { get; set; }
    }
}

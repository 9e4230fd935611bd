/*
 * Envelope id, identifier and name reported for a document status.
 */
namespace ZentaNor.Client.Common.Models
{
    public class DocumentStatusInfo
    {
        public string EnvelopeId { get; set; }
        public string Identifier { get; set; }
        public string Name { get; set; }
    }
}

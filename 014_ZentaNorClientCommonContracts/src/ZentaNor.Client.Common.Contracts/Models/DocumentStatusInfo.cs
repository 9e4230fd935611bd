/*
 * Pairs a document's identifier and name with an envelope id.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public class DocumentStatusInfo
    {
        public string EnvelopeId { get; set; }
        public string Identifier { get; set; }
        public string Name { get; set; }
    }
}

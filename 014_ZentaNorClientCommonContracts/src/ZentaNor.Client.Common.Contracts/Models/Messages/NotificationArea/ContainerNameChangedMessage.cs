/*
 * Mutable message holding an envelope id, an identifier and a name string.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public class ContainerNameChangedMessage
    {
        public string EnvelopeId { get; set; }
        public string Identifier { get; set; }
        public string Name { get; set; }
    }
}

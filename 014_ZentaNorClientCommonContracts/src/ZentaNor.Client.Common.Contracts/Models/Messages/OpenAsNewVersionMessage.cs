/*
 * Mutable message carrying a single text string in its Message property.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class OpenAsNewVersionMessage
    {
        public string Message { get; set; }
    }
}

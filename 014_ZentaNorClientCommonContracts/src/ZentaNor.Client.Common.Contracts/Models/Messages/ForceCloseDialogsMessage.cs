/*
 * Carries only the client ID that the force-close request applies to.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class ForceCloseDialogsMessage
    {
        public string ClientId { get; set; }
    }
}

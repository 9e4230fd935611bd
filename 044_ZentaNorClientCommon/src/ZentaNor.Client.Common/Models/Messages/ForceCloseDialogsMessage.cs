/*
 * Message carrying the client id that a forced dialog close applies to.
 */
namespace ZentaNor.Client.Common.Models.Messages
{
    public class ForceCloseDialogsMessage
    {
        public string ClientId { get; set; }
    }
}

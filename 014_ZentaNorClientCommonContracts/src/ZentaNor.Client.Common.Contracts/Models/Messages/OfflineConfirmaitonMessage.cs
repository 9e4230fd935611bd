/*
 * Empty message type with only a parameterless constructor; it carries no data.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class OfflineConfirmaitonMessage
    {
        public OfflineConfirmaitonMessage()
        {
        }
    }
}

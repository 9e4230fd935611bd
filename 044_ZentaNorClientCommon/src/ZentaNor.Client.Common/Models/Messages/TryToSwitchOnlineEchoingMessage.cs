/*
 * Message with no payload; its type alone is the signal receivers react to.
 */
using ZentaNor.Client.Common.Interfaces;

namespace ZentaNor.Client.Common.Models.Messages
{
    public class TryToSwitchOnlineEchoingMessage
    {
        public TryToSwitchOnlineEchoingMessage()
        {
        }
    }
}

/*
 * Message reporting the internet state as a single connected flag.
 */
using ZentaNor.Client.Common.Interfaces;

namespace ZentaNor.Client.Common.Models.Messages
{
    public class InternetStatusChangedMessage
    {
        public InternetStatusChangedMessage()
        {
        }

        public bool IsInternetConnected { get; set; }
    }
}

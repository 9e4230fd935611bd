/*
 * Message carrying a client id, an ExtensibilityResult and a flag for whether to raise an event.
 */
using ZentaNor.Client.COM;

namespace ZentaNor.Client.Common.Models.Messages
{
    public class ExtensibilityLoginMessage
    {
        public bool RaiseEvent { get; set; }
        public string ClientId { get; set; }
        public ExtensibilityResult Result { get; set; }

    }
}

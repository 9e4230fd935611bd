/*
 * Message holding one online flag. Equals treats any two instances with the same flag as equal,
 * and null or other types as unequal.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class OnlineStateChangedMessage
    {
        public bool IsOnline { get; set; }

        public override bool Equals(object obj)
        {
            var msg = obj as OnlineStateChangedMessage;

            return msg != null && msg.IsOnline == IsOnline;
        }
    }
}

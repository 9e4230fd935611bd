/*
 * Message naming a cached document by identifier and integer version. Both values are set only by
 * the constructor, without validation.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public class CachedDocumentDeleteMessage
    {
        public CachedDocumentDeleteMessage(string identifier, int version)
        {
            Identifier = identifier;
            Version = version;
        }

        public string Identifier { get; private set; }
        public int Version { get; private set; }
    }
}

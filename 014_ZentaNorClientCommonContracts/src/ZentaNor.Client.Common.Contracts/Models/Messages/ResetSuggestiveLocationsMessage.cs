/*
 * Message carrying one email string set by the constructor. The private setter stops outside code
 * from changing it afterwards.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class ResetSuggestiveLocationsMessage
    {
        public ResetSuggestiveLocationsMessage(string suggestiveLocationsEmail)
        {
            SuggestiveLocationsEmail = suggestiveLocationsEmail;
        }

        public string SuggestiveLocationsEmail
        {
            get;
            private set;
        }
    }
}

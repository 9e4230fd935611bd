/*
 * Message carrying a suggestive-locations email, set once in the constructor and read-only
 * afterward.
 */
namespace ZentaNor.Client.Common.Models.Messages
{
    public class ResetSuggestiveLocationsMessage
    {
        public ResetSuggestiveLocationsMessage(string suggestiveLocationsEmail)
        {
            SuggestiveLocationsEmail = suggestiveLocationsEmail;
        }

        public string SuggestiveLocationsEmail { get; private set; }
    }
}

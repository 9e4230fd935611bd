/*
 * Names a match's origin; numbering starts at 1, so 0 is no member.
 */
namespace ZentaNor.EmailManagement.AttachMatch.Enums
{
    public enum MatchSource : int
    {
        EmailProperties = 1,

        ConversationProperties = 2,

        RestApiSearch = 3
    }
}

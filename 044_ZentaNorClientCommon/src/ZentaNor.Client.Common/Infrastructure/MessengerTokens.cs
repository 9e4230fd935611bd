/*
 * Token strings kept as constants so that every user of a channel passes the identical value.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    public static class MessengerTokens
    {
        public const string BALLOON_TOKEN = "NotificationBalloon";

        public const string UNAUTHENTICATED_TOKEN = "BeforeAuthentication";

        public const string IS_UNAUTHENTICATED_TOKEN = "UserIsUnauthenticated";
        public const string LOOKUP_EDITOR_TOKEN = "LoopkupEditod";
    }
}

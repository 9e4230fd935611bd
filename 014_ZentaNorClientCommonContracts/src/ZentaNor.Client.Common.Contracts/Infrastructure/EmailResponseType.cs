/*
 * Three response kinds: Reply is 0, ReplyAll is 1 and Forward is 2.
 */
namespace ZentaNor.Client.Common.Contracts.Infrastructure
{
    public enum EmailResponseType
    {
        Reply,
        ReplyAll,
        Forward,
    }

}

/*
 * Carries no data; the message type itself is the signal.
 */
namespace ZentaNor.Client.Common.Models.Messages
{
    public class AddInInitializedMessage
    {
    }
}

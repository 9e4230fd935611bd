/*
 * Four echoing states; Stopped is 0 and the default.
 */
namespace ZentaNor.Client.Common.Models
{
    public enum EchoingState
    {
        Stopped,
        Starting,
        Started,
        Stopping
    }
}

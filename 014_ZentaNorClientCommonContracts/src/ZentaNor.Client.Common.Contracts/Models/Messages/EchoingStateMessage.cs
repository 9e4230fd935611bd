/*
 * Wraps an EchoingState with value equality. Two messages are equal exactly when their states
 * match, and the hash code follows the state.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class EchoingStateMessage
    {
        public EchoingState State { get; set; }

        public override bool Equals(object obj)
        {
            return obj is EchoingStateMessage otherState && otherState.State == State;
        }

        public override int GetHashCode()
        {
            return State.GetHashCode();
        }
    }
}

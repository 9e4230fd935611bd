/*
 * Immutable message pairing whether the circuit breaker is triggered with the reason for its state
 * change; both are fixed at construction.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Messages
{
  using SyncClient.Common.Infrastructure.Models;

  public class CircuitBreakerStateMessage
  {
    public CircuitBreakerStateMessage(bool isTriggered, CircuitBreakerStateChangeReason stateChangeReason)
    {
      IsTriggered = isTriggered;
      StateChangeReason = stateChangeReason;
    }

    public bool IsTriggered { get; }

    public CircuitBreakerStateChangeReason StateChangeReason { get; }
  }
}

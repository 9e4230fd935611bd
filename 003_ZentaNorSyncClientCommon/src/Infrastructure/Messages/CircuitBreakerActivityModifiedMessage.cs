/*
 * Carries one circuit-breaker activity of type T, restricted to CircuitBreakerActivityBase, with a
 * flag fixed at construction that tells whether it was removed.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Messages
{
  using DAL.Models;
  using Models;

  public class CircuitBreakerActivityModifiedMessage<T> where T : CircuitBreakerActivityBase
  {
    public CircuitBreakerActivityModifiedMessage(T updatedCircuitBreakerActivity, bool isRemoved)
    {
      UpdatedCircuitBreakerActivity = updatedCircuitBreakerActivity;
      IsRemoved = isRemoved;
    }

    public T UpdatedCircuitBreakerActivity { get; }

    public bool IsRemoved { get; }
  }
}

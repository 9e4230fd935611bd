namespace ZentaNor.Client.BusinessLogic
{
    using System.Collections.Concurrent;
    using System.Threading;

    /// <summary>
    /// Cancellation tokens of the operations that the add-ins (over WCF) and the client's own jobs start under an operation id;
    /// a later CancelOperation with the same id cancels them.
    /// </summary>
    public class WcfCancellationContext
    {
        private readonly ConcurrentDictionary<string, CancellationTokenSource> operations = new ConcurrentDictionary<string, CancellationTokenSource>();

        public static WcfCancellationContext Current { get; } = new WcfCancellationContext();

        public CancellationToken ObtainCancellationToken(string operationId)
        {
            return operations.GetOrAdd(operationId, _ => new CancellationTokenSource()).Token;
        }

        public void Cancel(string operationId)
        {
            if (operations.TryRemove(operationId, out var source))
            {
                source.Cancel();
            }
        }
    }
}

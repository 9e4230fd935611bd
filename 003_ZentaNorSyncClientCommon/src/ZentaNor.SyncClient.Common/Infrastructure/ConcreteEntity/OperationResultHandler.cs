using Microsoft.Practices.Unity.InterceptionExtension;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Messages;
using IEventStream = ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    /// <summary>
    /// Turns the outcome of every REST controller call into the application's events: an unauthenticated
    /// answer asks for a new sign-in, a connection issue sends the synchronization into its no-internet state
    /// (which then polls until the connection is back). The result itself is passed on unchanged.
    /// </summary>
    public class OperationResultHandler : ICallHandler
    {
        private readonly IEventStream globalEvents;

        public OperationResultHandler(IEventStream globalEvents)
        {
            this.globalEvents = globalEvents;
        }

        public int Order { get; set; }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            var methodReturn = getNext()(input, getNext);

            if (methodReturn.Exception == null && methodReturn.ReturnValue is OperationResult operationResult)
            {
                switch (operationResult.Status)
                {
                    case OperationStatus.Unauthenticated:
                        globalEvents.Push(new UnauthenticatedMessage());
                        break;
                    case OperationStatus.ConnectionIssue:
                        globalEvents.Push(new GoToNoInternetStateMessage());
                        break;
                }
            }

            return methodReturn;
        }
    }
}

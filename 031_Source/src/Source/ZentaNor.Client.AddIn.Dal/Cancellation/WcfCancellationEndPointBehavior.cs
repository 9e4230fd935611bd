using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace ZentaNor.Client.AddIn.Dal.Cancellation
{
    /// <summary>
    /// Sends the identifier of a cancellable operation with every request of the client it is added to, so that the client
    /// host can cancel the operation when the add-in asks it to (INdFileExplorerAdapter.CancelOperation).
    /// </summary>
    public class WcfCancellationEndPointBehavior : IEndpointBehavior, IClientMessageInspector
    {
        /// <summary>The name of the message header that holds the operation identifier.</summary>
        public const string OperationIdHeaderName = "OperationId";

        /// <summary>The namespace of that header.</summary>
        public const string OperationIdHeaderNamespace = "http://tempuri.org/";

        private readonly string operationId;

        public WcfCancellationEndPointBehavior(string operationId)
        {
            this.operationId = operationId;
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
            => clientRuntime.ClientMessageInspectors.Add(this);

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            request.Headers.Add(MessageHeader.CreateHeader(OperationIdHeaderName, OperationIdHeaderNamespace, operationId));
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}

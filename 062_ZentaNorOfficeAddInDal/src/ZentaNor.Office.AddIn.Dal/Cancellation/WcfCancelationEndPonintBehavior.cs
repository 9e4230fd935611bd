using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace ZentaNor.LorsaZa.AddIn.Dal.Cancellation
{
    /// <summary>
    /// Marks each call of the client with the id of the operation it belongs to (header OperationId), so that the
    /// LorsaZa application can cancel the work of that operation.
    /// </summary>
    public class WcfCancelationEndPonintBehavior : IEndpointBehavior, IClientMessageInspector
    {
        public const string OperationIdHeaderName = "OperationId";
        public const string OperationIdHeaderNamespace = "http://tempuri.org/";

        private readonly string operationId;

        public WcfCancelationEndPonintBehavior(string operationId)
        {
            this.operationId = operationId;
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.ClientMessageInspectors.Add(this);
        }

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

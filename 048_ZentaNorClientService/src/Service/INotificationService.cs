/*
 * Declares a duplex WCF contract, so the service can call the client through IAddInCallback.
 */
namespace ZentaNor.Client.Service
{
    using System.ServiceModel;

    using Common.Contracts.Interfaces;
    using Common.Contracts.Models;

    [ServiceContract(CallbackContract = typeof(IAddInCallback))]
    public interface INotificationService
    {
        /// <summary>
        /// Declared faults reach the client as FaultException&lt;EchoingServiceFault&gt;.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(EchoingServiceFault))]
        void SubscribeDocumentInfoUpdate();
    }
}

// Stand-in for Enterprise Library's ExceptionShieldingAttribute (Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.WCF):
// a service behaviour whose error handler runs the named exception policy on every exception a service operation throws and
// sends the client a fault that does not show it. A FaultException the operation throws on purpose goes to the client as it is.
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.WCF
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExceptionShieldingAttribute : Attribute, IServiceBehavior
    {
        public ExceptionShieldingAttribute(string exceptionPolicyName)
        {
            ExceptionPolicyName = exceptionPolicyName;
        }

        public string ExceptionPolicyName { get; }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(new ExceptionShieldingErrorHandler(ExceptionPolicyName));
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }

    internal class ExceptionShieldingErrorHandler : IErrorHandler
    {
        private const string ShieldedMessage = "An error has occurred while consuming this service. Please contact your administrator for more information.";

        private readonly string exceptionPolicyName;

        public ExceptionShieldingErrorHandler(string exceptionPolicyName)
        {
            this.exceptionPolicyName = exceptionPolicyName;
        }

        public bool HandleError(Exception error) => true;

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            if (error is FaultException)
            {
                return;
            }

            ExceptionPolicy.HandleException(error, exceptionPolicyName);

            var shielded = new FaultException(new FaultReason(ShieldedMessage));
            fault = Message.CreateMessage(version, shielded.CreateMessageFault(), shielded.Action);
        }
    }
}

/*
 * Turns NdException errors from WCF operations into typed SOAP faults carrying the exception's
 * Url, Message and numeric StatusCode. Other exceptions keep whatever fault WCF already prepared,
 * and HandleError reports every error as handled.
 */
using ZentaNor.LorsaZa.Common.Models;
using ZentaNor.Rest.Client.Exceptions;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using EchoingServiceRestResponseFault = ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault;

namespace ZentaNor.LorsaZa.Application.Service
{


    public class LorsaZaServiceErrorHandler : IErrorHandler
    {
        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            // Returning without touching fault leaves the existing fault in place for any error
            // that is not an NdException.
            if (!(error is NdException ndException))
            {
                return;
            }

            FaultException<EchoingServiceRestResponseFault> faultException =
                new FaultException<EchoingServiceRestResponseFault>(new EchoingServiceRestResponseFault()
                {
                    Url = ndException.Url,
                    Message = ndException.Message,
                    StatusCode = (int)ndException.StatusCode            
                },
                    error.Message);

            MessageFault messageFault = faultException.CreateMessageFault();
            // Building the message for the caller's MessageVersion keeps the fault in the envelope
            // format of the channel it goes back on.
            fault = Message.CreateMessage(version, messageFault, faultException.Action);
        }

        public bool HandleError(Exception error)
        {
            return true;
        }
    }
}

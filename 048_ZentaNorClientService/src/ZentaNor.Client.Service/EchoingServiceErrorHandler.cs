/*
 * Turns NdException errors raised by service operations into a typed SOAP fault that carries the
 * request URL, message and numeric status code. Any other exception leaves the fault untouched.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Exceptions;

namespace ZentaNor.Client.Service
{
	public class EchoingServiceErrorHandler : IErrorHandler
	{
		public void ProvideFault( System.Exception error, MessageVersion version, ref Message fault )
		{
			if( !( error is NdException ndException ) )
			{
				return;
			}

			var faultException = new FaultException<EchoingServiceRestResponseFault>(
				new EchoingServiceRestResponseFault { Url = ndException.Url, Message = ndException.Message, StatusCode = (int)ndException.StatusCode },
				error.Message );

			var msgFault = faultException.CreateMessageFault();
			fault = Message.CreateMessage( version, msgFault, faultException.Action );
		}

		public bool HandleError( System.Exception error )
		{
			// Returning true marks every error as handled, so WCF keeps the session and instance
			// context alive.
			return true;
		}
	}
}

/*
 * Runs one operation against the LorsaZa communication service on a new client per call, and turns
 * an EchoingServiceRestResponseFault fault into an NdException that carries the fault's URL and
 * HTTP status.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using ZentaNor.LorsaZa.AddIn.Dal.Cancellation;
using ZentaNor.LorsaZa.AddIn.Dal.LorsaZaService;
using ZentaNor.LorsaZa.Common.Infrastructure;
using ZentaNor.LorsaZa.Common.Models;
using ZentaNor.Rest.Client.Exceptions;
using System.ServiceModel;
using System.ServiceModel.Description;
using EchoingServiceRestResponseFault = ZentaNor.Client.Common.Contracts.Models.EchoingServiceRestResponseFault;

namespace ZentaNor.LorsaZa.AddIn.Dal.ServiceAdapters;
public abstract class LorsaZaServiceAdapterBase
{
    /// <summary>
    /// func receives the ready client and must return the service task; when operationId is
    /// non-null, a cancellation behavior bound to that id is added before the call.
    /// </summary>
    protected async Task<TResult> CallServiceWithResult<TResult>(
        Func<ILorsaZaCommunicationService, Task<TResult>> func, string? operationId = null)
    {
        var client = new LorsaZaCommunicationServiceClient();

        var address = EnvironmentHelper.LorsaZaNamedPipeUri;

        client.Endpoint.Address = new EndpointAddress(address);

        if (null != operationId)
        {
            client.Endpoint.Behaviors.Add(new WcfCancelationEndPonintBehavior(operationId));
        }

        try
        {

            var result = await func(client);
            client.Close();
            return result;
        }
        catch (FaultException<EchoingServiceRestResponseFault> ex)
        {
            // Abort drops the client without a graceful close, and the fault's numeric StatusCode
            // is cast to HttpStatusCode, so 404 becomes NotFound.
            client.Abort();
            throw new NdException(ex.Message, ex,
                ex.Detail!.Url,
                (HttpStatusCode)ex.Detail.StatusCode);
        }
        catch
        {
            client.Abort();
            throw;
        }
        finally
        {
            client.Close();
        }
    }
}

/*
 * Runs one operation against the echoing service over the named-pipe URI from the environment
 * helper, building a fresh client for every call. Four helpers cover synchronous and asynchronous
 * calls, with and without a result. The void synchronous helper reuses the result-returning one.
 * When an operation identifier is given, a cancellation endpoint behavior is attached before the
 * call. A typed REST-response fault aborts the client and becomes an NdException carrying the
 * fault's URL and status code; any other exception aborts the client and is rethrown unchanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Threading.Tasks;
using ZentaNor.Client.AddIn.Dal.Cancellation;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Exceptions;

namespace ZentaNor.Client.AddIn.Dal
{
    public abstract class EchoingServiceAdapterBase
    {
        /// <summary>
        /// Read for its named-pipe URI at the start of every call rather than cached in the
        /// adapter.
        /// </summary>
        protected readonly IEnvironmentHelper environmentHelper;

        protected EchoingServiceAdapterBase(IEnvironmentHelper environmentHelper)
        {
            this.environmentHelper = environmentHelper;
        }

        /// <param name="operationId">The identifier of the requested operation to cancel</param>
        [SuppressMessage("Usage", "CC0022:Should dispose object")]
        protected TResult CallServiceWithResult<TResult>(Func<IEchoingService, TResult> func, string operationId = null)
        {
            var client = new EchoingServiceClient();
            var uri = environmentHelper.EchoingNamedPipeUri;
            // Points the new client at the named-pipe URI before the operation is invoked.
            client.Endpoint.Address = new System.ServiceModel.EndpointAddress(uri);
            if (operationId != null)
            {
                // Attached before the call so it is already in place when the operation runs; with
                // a null identifier the client runs without it.
                client.Endpoint.Behaviors.Add(new WcfCancellationEndPointBehavior(operationId));
            }

            try
            {
                var result = func(client);
                // Close runs only after the call has returned. If Close itself throws, the general
                // catch below aborts the client and rethrows.
                client.Close();
                return result;
            }
            catch (System.ServiceModel.FaultException<Common.Contracts.Models.EchoingServiceRestResponseFault> e)
            {
                client.Abort();
                // The fault detail supplies the URL and an integer status that is cast to
                // HttpStatusCode. For example, a detail status of 404 becomes
                // HttpStatusCode.NotFound.
                throw new NdException(e.Message, e, e.Detail.Url, (HttpStatusCode) e.Detail.StatusCode);
            }
            catch
            {
                // A bare throw keeps the original exception and stack trace for the caller.
                client.Abort();
                throw;
            }
        }

        /// <param name="operationId">The identifier of the requested operation to cancel</param>
        [SuppressMessage("Usage", "CC0022:Should dispose object")]
        protected async Task<TResult> CallServiceWithResultAsync<TResult>(Func<IEchoingService, Task<TResult>> func, string operationId = null)
        {
            var client = new EchoingServiceClient();
            var uri = environmentHelper.EchoingNamedPipeUri;
            client.Endpoint.Address = new System.ServiceModel.EndpointAddress(uri);
            if (operationId != null)
            {
                client.Endpoint.Behaviors.Add(new WcfCancellationEndPointBehavior(operationId));
            }

            try
            {
                // Awaiting here, rather than returning the task, lets the handlers below catch
                // faults raised by the operation.
                return await func(client).ConfigureAwait(false);
            }
            catch (System.ServiceModel.FaultException<Common.Contracts.Models.EchoingServiceRestResponseFault> e)
            {
                client.Abort();
                throw new NdException(e.Message, e, e.Detail.Url, (HttpStatusCode) e.Detail.StatusCode);
            }
            catch
            {
                client.Abort();
                throw;
            }
            finally
            {
                // Runs after a successful call and also after either catch block has aborted the
                // client.
                client.Close();
            }
        }

        /// <param name="operationId">The identifier of the requested operation to cancel</param>
        protected async Task CallServiceAsync(Func<IEchoingService, Task> func, string operationId = null)
        {
            var client = new EchoingServiceClient();
            var uri = environmentHelper.EchoingNamedPipeUri;
            client.Endpoint.Address = new System.ServiceModel.EndpointAddress(uri);
            if (operationId != null)
            {
                client.Endpoint.Behaviors.Add(new WcfCancellationEndPointBehavior(operationId));
            }

            try
            {
                await func(client).ConfigureAwait(false);
            }
            catch (System.ServiceModel.FaultException<Common.Contracts.Models.EchoingServiceRestResponseFault> e)
            {
                client.Abort();
                throw new NdException(e.Message, e, e.Detail.Url, (HttpStatusCode) e.Detail.StatusCode);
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

        /// <param name="operationId">The identifier of the requested operation to cancel</param>
        protected void CallService(Action<IEchoingService> action, string operationId = null)
            => CallServiceWithResult<object>(client =>
            {
                // Adapts the action to the result-returning helper; the null result is discarded.
                action(client);
                return null;
            }, operationId);
    }
}

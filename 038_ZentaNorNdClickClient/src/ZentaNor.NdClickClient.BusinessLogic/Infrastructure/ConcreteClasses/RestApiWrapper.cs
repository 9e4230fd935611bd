/*
 * Wraps REST calls so that an exception thrown by the call does not fault the returned task. Each
 * call runs on the thread pool, and any exception becomes a result with status UnknownError that
 * carries the exception's message.
 */
using System;
using System.Threading.Tasks;
using ZentaNor.NdClickClient.BusinessLogic.Infrastructure.Interfaces;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.NdClickClient.BusinessLogic.Infrastructure.ConcreteClasses
{
    /// <summary>
    /// Runs a REST call off the request's thread; a call that throws answers as a failed result.
    /// </summary>
    public class RestApiWrapper : IRestApiWrapper
    {
        public Task<OperationResult<T>> MakeRequestSafe<T>(Func<OperationResult<T>> func)
        {
            return Task.Run(() =>
            {
                try
                {
                    return func();
                }
                catch (Exception exception)
                {
                    // ToEmptyResult turns the failure into an OperationResult<T>, so callers get
                    // the same type as on success and can test HasResult.
                    return new OperationResult(exception.Message, OperationStatus.UnknownError).ToEmptyResult<T>();
                }
            });
        }

        public Task<OperationResult> MakeRequestSafe(Func<OperationResult> func)
        {
            return Task.Run(() =>
            {
                try
                {
                    return func();
                }
                catch (Exception exception)
                {
                    return new OperationResult(exception.Message, OperationStatus.UnknownError);
                }
            });
        }
    }
}

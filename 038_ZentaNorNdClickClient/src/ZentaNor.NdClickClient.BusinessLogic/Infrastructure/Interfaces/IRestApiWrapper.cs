/*
 * Contract that runs a REST call delegate as a task and hands back its OperationResult, in typed
 * and untyped forms.
 */
using ZentaNor.Rest.Contracts.Models;
using System;
using System.Threading.Tasks;

namespace ZentaNor.NdClickClient.BusinessLogic.Infrastructure.Interfaces
{
    public interface IRestApiWrapper
    {
        Task<OperationResult<T>> MakeRequestSafe<T>(Func<OperationResult<T>> func);

        Task<OperationResult> MakeRequestSafe(Func<OperationResult> func);
    }
}

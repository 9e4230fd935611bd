/*
 * Implements two V2 user queries by passing facade calls through the REST wrapper and turning each
 * OperationResult into a plain value. The session query maps an Unauthorized status to a sentinel
 * expiry rather than a failure. The authentication flag query can first invalidate the cache
 * manager's data for its method, and returns false whenever no result comes back.
 */
using ZentaNor.NdClick.Contracts.Interfaces.Api;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Models.V2;
using System.Threading.Tasks;
using System;
using System.Linq.Expressions;
using ZentaNor.NdClickClient.BusinessLogic.Infrastructure.Interfaces;
using ZentaNor.Decorators.Caching;
using ZentaNor.Rest.Contracts.Controllers.V2;
using IUser = ZentaNor.NdClick.Contracts.Interfaces.Api.IUser;

namespace ZentaNor.NdClickClient.Api
{
    public class User : IUser
    {
        private readonly IRestApiFacade restApiFacade;
        private readonly IRestApiWrapper restApiWrapper;
        private readonly ICacheManager cacheManager;

        public User(IRestApiFacade restApiFacade, IRestApiWrapper restApiWrapper, ICacheManager cacheManager)
        {
            this.restApiFacade = restApiFacade;
            this.restApiWrapper = restApiWrapper;
            this.cacheManager = cacheManager;
        }

        public async Task<NdSessionValueInfo> GetNdClickSessionValue(string eId)
        {
            var response = await this.restApiWrapper.MakeRequestSafe(() => this.restApiFacade.V2.User.GetNdClickSessionValue(eId));

            // A response with a result returns that result. Unauthorized yields an info whose
            // EIdExp is DateTime.MaxValue. Any other failure yields default.
            return response.HasResult ? response.Result : response.Status == Rest.Contracts.Enums.OperationStatus.Unauthorized
                ? new NdSessionValueInfo { EIdExp = DateTime.MaxValue }
                : default;
        }

        public async Task<bool> GetAdvancedAuthenticationEnabled(bool invalidateCache)
        {
            if (invalidateCache)
                this.cacheManager.InvalidateCacheDataForMethod(() => this.restApiFacade.V2.User.GetAdvancedAuthenticationEnabled(default));
            var response = await this.restApiWrapper.MakeRequestSafe(() => this.restApiFacade.V2.User.GetAdvancedAuthenticationEnabled(default));
            return response.HasResult ? response.Result : false;
        }
    }
}

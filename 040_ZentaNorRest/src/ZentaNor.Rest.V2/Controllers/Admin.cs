/*
 * Exposes the V2 admin call that lists flex store locations for a repository. It builds a GET
 * request from a fresh builder seeded with this controller's version and base part. It then
 * appends the repository id and "flexstores" and executes the request on the default client with
 * the caller's cancellation token.
 */
using Newtonsoft.Json;
using ZentaNor.Decorators.Contract.Attributes;
using ZentaNor.Rest.Contracts.Controllers.V2;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.RequestBuilder;
using System.Net.Http;
using System.Threading;

namespace ZentaNor.Rest.V2.Controllers
{
    public class Admin : IAdmin, IControllerMetadata
    {
        private readonly IRequestBuilderFactory requestBuilderFactory;
        private readonly IClientProvider clientProvider;

        public Admin(
            IRequestBuilderFactory requestBuilderFactory,
            IClientProvider clientProvider)
        {
            this.requestBuilderFactory = requestBuilderFactory;
            this.clientProvider = clientProvider;
        }

        public ApiVersion ApiVersion => ApiVersion.V2;

        public string BaseUrlPart => "admin";

        /// <summary>
        /// SetInitialData(this) supplies V2 and the "admin" base part, and the two AddUriPart calls
        /// add the repository id and then "flexstores" in that order.
        /// </summary>
        [SettingsCacheMethod]
        public OperationResult<FlexStoreLocationInfo[]> GetFlexStoreLocations(
            string repositoryId,
            CancellationToken token = default)
        {
            return requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(repositoryId)
                .AddUriPart("flexstores")
                .Build<FlexStoreLocationInfo[]>()
                .Execute(clientProvider.GetDefaultClient(null), token);
        }

    }
}

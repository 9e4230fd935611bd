/*
 * Posts a batch of log event strings to the V2 service controller, under the SplunkUriPart
 * sub-path, and returns an untyped result. The builder is seeded from this controller's ApiVersion
 * and BaseUrlPart, then gets the extra part appended. The event list becomes the JSON body, and
 * the request runs on the default client with the caller's token.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using ZentaNor.Rest.Contracts.Controllers.V2;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Infrastructure.ContentFormatters;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V2.Controllers
{
    public class Service : IService, IControllerMetadata
    {
        /// <summary>
        /// Appended after BaseUrlPart by AddUriPart in LogToSplunk, so the request path ends in
        /// this part.
        /// </summary>
        private const string SplunkUriPart = "splunk";

        private readonly IRequestBuilderFactory requestBuilderFactory;
        private readonly IClientProvider clientProvider;
        private readonly IContentFormattersFactory contentFormattersFactory;

        public Service(
            IRequestBuilderFactory requestBuilderFactory,
            IClientProvider clientProvider,
            IContentFormattersFactory contentFormattersFactory)
        {
            this.requestBuilderFactory = requestBuilderFactory;
            this.clientProvider = clientProvider;
            this.contentFormattersFactory = contentFormattersFactory;
        }

        public ApiVersion ApiVersion => ApiVersion.V2;

        public string BaseUrlPart => "service";

        public OperationResult LogToSplunk(List<string> splunkEvents, CancellationToken cancellationToken = default)
        {
            return requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Post)
                .AddUriPart(SplunkUriPart)
                .AddBodyParameter(new RequestParameter<List<string>>(string.Empty, splunkEvents ?? new List<string>(), true))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<JsonFirstObjectFormatter>())
                .Build<object>()
                .Execute(clientProvider.GetDefaultClient(), cancellationToken);
        }
    }
}

/*
 * Posts a search request to the V2 search endpoint and returns the typed list-view response.
 * SetInitialData(this) seeds the shared request builder from this controller's ApiVersion and
 * BaseUrlPart. The request then goes out as the body of a POST, formatted as JSON, and runs on the
 * default client under the caller's cancellation token.
 */
using System.Net.Http;
using System.Threading;
using ZentaNor.Rest.Contracts.Controllers.V2;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.Infrastructure.ContentFormatters;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.netfx.System;
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V2.Controllers
{
    public class Search : ISearch, IControllerMetadata
    {
        private readonly IRequestBuilderFactory requestBuilderFactory;
        private readonly IClientProvider clientProvider;
        private readonly IContentFormattersFactory contentFormattersFactory;

        public Search(
            IRequestBuilderFactory requestBuilderFactory,
            IClientProvider clientProvider,
            IContentFormattersFactory contentFormattersFactory)
        {
            this.requestBuilderFactory = requestBuilderFactory;
            this.clientProvider = clientProvider;
            this.contentFormattersFactory = contentFormattersFactory;
        }

        public ApiVersion ApiVersion => ApiVersion.V2;

        /// <summary>
        /// Read through IControllerMetadata when SetInitialData(this) seeds the builder;
        /// ExecuteSearch adds no further uri part, so the POST goes to this part alone.
        /// </summary>
        public string BaseUrlPart => "search";

        public OperationResult<SearchListViewResponse> ExecuteSearch(SearchRequest request, CancellationToken token = default)
        {
            // A null request throws here, before any builder or client is touched.
            Guard.NotNull(() => request, request);

            return requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Post)
                .AddBodyParameter(new RequestParameter<SearchRequest>(string.Empty, request, true))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<JsonMultiObjectFormatter>())
                .Build<SearchListViewResponse>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }
    }
}

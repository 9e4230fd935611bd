/*
 * Wraps the V2 home page endpoints by building GET requests directly from the factory, with the
 * controller as initial data, and running them on the default client. Layout asks for
 * {homePageId}/layout. SectionInfo asks for {homePageId}/sectioninfo/{sectionName} and can narrow
 * the fields with a select parameter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using ZentaNor.Rest.Contracts.Controllers.V2;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.V2.Parameters;

namespace ZentaNor.Rest.V2.Controllers
{
    public class HomePage : IHomePage, IControllerMetadata
    {
        private const string LayoutUriPart = "layout";
        private const string SectionInfoUriPart = "sectioninfo";

        private readonly IRequestBuilderFactory requestBuilderFactory;
        private readonly IClientProvider clientProvider;

        public HomePage(
            IRequestBuilderFactory requestBuilderFactory,
            IClientProvider clientProvider)
        {
            this.requestBuilderFactory = requestBuilderFactory;
            this.clientProvider = clientProvider;
        }

        public ApiVersion ApiVersion => ApiVersion.V2;

        /// <summary>
        /// A lowercase literal is used for this base segment, unlike Document, which uses its class
        /// name.
        /// </summary>
        public string BaseUrlPart => "homepage";

        public OperationResult<HomePageLayoutResponse> Layout(string homePageId, CancellationToken token = default)
        {
            // The id is appended as given, with no guard beforehand.
            return requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(homePageId)
                .AddUriPart(LayoutUriPart)
                .Build<HomePageLayoutResponse>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// Both the home page id and the section name become path segments, so their order in the
        /// builder chain fixes the URI shape.
        /// </summary>
        public OperationResult<HomePageSectionInfoResponse> SectionInfo(string homePageId, string sectionName,
            List<OptionalAttributes> optionalAttributes = null, CancellationToken token = default)
        {
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(homePageId)
                .AddUriPart(SectionInfoUriPart)
                .AddUriPart(sectionName);

            // The select parameter is added only for a non-null, non-empty list; otherwise the
            // request carries no select query.
            if (optionalAttributes != null && optionalAttributes.Any())
            {
                builder.AddQueryParameter(new SelectParameter().AppendValue(optionalAttributes));
            }

            return builder.Build<HomePageSectionInfoResponse>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }
    }
}

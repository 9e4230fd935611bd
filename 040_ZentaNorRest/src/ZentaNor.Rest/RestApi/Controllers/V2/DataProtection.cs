/*
 * Sends a data-protection rule check for one repository through the shared request pipeline.
 * RuleCheck hands the controller itself to the request builder, which also exposes the V2 version
 * and the "dp" URL part, then adds path segments, the JSON body and a formatter. It builds and
 * executes the request with the default client and returns the typed result directly.
 */
using System.Net.Http;
using System.Threading;
using ZentaNor.Rest.Contracts.Controllers.V2;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.Infrastructure;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V2.Controllers
{
    public class DataProtection : IDataProtection, IControllerMetadata
    {
        private readonly IRequestBuilderFactory requestBuilderFactory;
        private readonly IClientProvider clientProvider;
        private readonly IContentFormattersFactory contentFormattersFactory;

        /// <summary>
        /// Path segment added after the repository id.
        /// </summary>
        private const string RuleCheckPart = "rulecheck";

        public DataProtection(IRequestBuilderFactory requestBuilderFactory, IClientProvider clientProvider, IContentFormattersFactory contentFormattersFactory)
        {
            this.requestBuilderFactory = requestBuilderFactory;
            this.clientProvider = clientProvider;
            this.contentFormattersFactory = contentFormattersFactory;
        }

        /// <inheritdoc/>
        public ApiVersion ApiVersion => ApiVersion.V2;

        /// <inheritdoc/>
        public string BaseUrlPart => "dp";

        /// <inheritdoc/>
        public OperationResult<DlpRuleCheckResult> RuleCheck(
            string repositoryId,
            DlpRuleCheckRequest request,
            CancellationToken token = default)
        {
            // Segments follow call order, so repository "abc" yields ".../abc/rulecheck" under
            // whatever base the builder forms. The request is the single body parameter with an
            // empty name. The multi-object JSON formatter is requested explicitly rather than left
            // to a default.
            return requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Post)
                .AddUriPart(repositoryId)
                .AddUriPart(RuleCheckPart)
                .AddBodyParameter(new RequestParameter<DlpRuleCheckRequest>(string.Empty, request, true))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<Infrastructure.ContentFormatters.JsonMultiObjectFormatter>())
                .Build<DlpRuleCheckResult>()
                .Execute(clientProvider.GetDefaultClient(null), token);
        }
    }
}

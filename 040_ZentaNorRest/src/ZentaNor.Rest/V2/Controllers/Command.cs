/*
 * Sends a caller-built command request to the command endpoint as a single POST and returns the
 * typed response. The builder is seeded with this instance, whose BaseUrlPart is command. No URI
 * segment or query parameter is added, so the whole payload travels in the body.
 */
using System.Net.Http;
using ZentaNor.Decorators.Contract.Attributes;
using ZentaNor.Rest.Contracts.Controllers.V2;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.Infrastructure.ContentFormatters;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.Providers;
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V2.Controllers
{
    public class Command : ICommand, IControllerMetadata
    {
        private readonly IRequestBuilderFactory requestBuilderFactory;
        private readonly IClientProvider clientProvider;
        private readonly IContentFormattersFactory contentFormattersFactory;

        public Command(
            IRequestBuilderFactory requestBuilderFactory,
            IClientProvider clientProvider,
            IContentFormattersFactory contentFormattersFactory
            )
        {
            this.requestBuilderFactory = requestBuilderFactory;
            this.clientProvider = clientProvider;
            this.contentFormattersFactory = contentFormattersFactory;
        }

        public ApiVersion ApiVersion => ApiVersion.v1;

        public string BaseUrlPart => "command";

        public OperationResult<CommandResponse> PostCommands(CommandRequest commandRequest)
        {
            var builder = requestBuilderFactory.Get();
            builder.SetInitialData(this)
                .SetMethod(HttpMethod.Post);
        
            // The request object goes in as one body parameter with an empty name and the flag set
            // to true, the same pattern Container.Search uses, and the JSON multi-object formatter
            // serializes it.
            builder.AddBodyParameter(new RequestParameter<CommandRequest>(string.Empty, commandRequest, true));
            builder.SetContentFormatter(contentFormattersFactory.GetSpecific<JsonMultiObjectFormatter>());
        
            return builder.Build<CommandResponse>()
                .Execute(clientProvider.GetDefaultClient());
        }
    }
}

/*
 * Builds and sends REST requests for cabinet resources: listing a cabinet's folders, reading its
 * user groups and default group rights, and replacing the access list of one container inside it.
 * Each method takes a fresh builder from the injected factory and seeds it with this instance. It
 * then chains the HTTP method, URI segments and parameters, builds a typed request, runs it on the
 * provider's default client and returns the OperationResult. Nothing is kept between calls except
 * the three injected dependencies.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net.Http;
using ZentaNor.Decorators.Contract.Attributes;
using ZentaNor.Rest.Contracts.Controllers.V2;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.Infrastructure.ContentFormatters;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.netfx.System;
using ZentaNor.Rest.Infrastructure.Providers;
using ZentaNor.Rest.Infrastructure.RequestParameters;
using ZentaNor.Rest.V2.Parameters;

namespace ZentaNor.Rest.V2.Controllers
{
    public class Cabinet : ICabinet, IControllerMetadata
    {
        private const string AclUriPart = "acl";
        private readonly IClientProvider clientProvider;
        private readonly IContentFormattersFactory contentFormattersFactory;
        private readonly IRequestBuilderFactory requestBuilderFactory;

        public Cabinet(
            IRequestBuilderFactory requestBuilderFactory,
            IClientProvider clientProvider,
            IContentFormattersFactory contentFormattersFactory
        )
        {
            this.requestBuilderFactory = requestBuilderFactory;
            this.clientProvider = clientProvider;
            this.contentFormattersFactory = contentFormattersFactory;
        }

        /// <summary>
        /// ApiVersion and BaseUrlPart are the IControllerMetadata members, and each method hands
        /// this instance to SetInitialData before adding any segment.
        /// </summary>
        public ApiVersion ApiVersion => ApiVersion.v1;

        public string BaseUrlPart => "cabinet";

        [SettingsCacheMethod]
        public OperationResult<ListViewResponse> GetCabinetFolders(string parentCabinetId, IEnumerable<OptionalAttributes> attributesToReturn, bool skipCabinetInbox = true)
        {
            // SkipCabinetInbox is always sent as a query value, true or false. For example,
            // skipCabinetInbox false sends SkipCabinetInbox=false and no list flags.
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(parentCabinetId)
                .AddUriPart("folders")
                .AddQueryParameter(new SelectParameter().AppendValue(attributesToReturn))
                .AddQueryParameter(new RequestParameter<bool>("SkipCabinetInbox", skipCabinetInbox));

            // When true, a list-flags parameter asking to exclude the special cabinet is added on
            // top of the boolean, so the default call carries both.
            if (skipCabinetInbox)
            {
                builder.AddQueryParameter(new ListFlagsParameter(ListFlags.ExcludeSpecialCabinet));
            }

            return builder.Build<ListViewResponse>()
                .Execute(clientProvider.GetDefaultClient());
        }

        [ContentCacheMethod]
        public OperationResult<UserGroup[]> GetUserGroups(string cabinetId)
        {
            // The options value NoHiddenGroups is fixed, so this method gives callers no way to
            // request hidden groups.
            return requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(cabinetId)
                .AddUriPart("Groups")
                .AddQueryParameter(new RequestParameter<string>("options", "NoHiddenGroups"))
                .Build<UserGroup[]>()
                .Execute(clientProvider.GetDefaultClient());
        }

        [ContentCacheMethod]
        public OperationResult<UserGroupRights[]> GetCabinetDefaultUserGroups(string cabinetId)
        {
            return requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(cabinetId)
                .AddUriPart("defaultgroups")
                .Build<UserGroupRights[]>()
                .Execute(clientProvider.GetDefaultClient());
        }

        public OperationResult<UpdateContinerAccessResult> SetContainerAcl(string cabinetId, string containerId,
            IEnumerable<Permission> acl)
        {
            // Both ids must be non-null and non-empty before any request is built; acl is not
            // checked here.
            Guard.NotNullOrEmpty(() => cabinetId, cabinetId);
            Guard.NotNullOrEmpty(() => containerId, containerId);
            var builder = requestBuilderFactory.Get();
            // The mode value is fixed, and the single container id is wrapped in a one-element
            // array for the envelopes parameter, so one call changes one container's permissions.
            builder.SetInitialData(this)
                .SetMethod(HttpMethod.Put)
                .AddUriPart(cabinetId)
                .AddUriPart(AclUriPart)
                .AddBodyParameter(new RequestParameter<string>("mode", "3"))
                .AddBodyParameter(new EnvelopesParameter(new[] { containerId }))
                .AddBodyParameter(new PermissionsParameter(acl));

            // The body parameters are serialized with the JSON single-object formatter taken from
            // the factory.
            return builder.SetContentFormatter(contentFormattersFactory.GetSpecific<JsonSingleObjectFormatter>())
                .Build<UpdateContinerAccessResult>()
                .Execute(clientProvider.GetDefaultClient());
        }
    }
}

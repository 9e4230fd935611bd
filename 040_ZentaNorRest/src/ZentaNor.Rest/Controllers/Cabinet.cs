/*
 * Sends GET requests for a cabinet's attributes, folders, info, settings, membership, security
 * templates and profile templates. Each method checks the id, then takes a fresh builder from the
 * factory and seeds it with this controller's metadata (API version V1, base part "Cabinet"). It
 * then appends the id and one fixed segment, adds any query parameters, and builds a typed
 * request. That request is executed on the provider's default client. No state is shared between
 * calls besides the two injected dependencies.
 */
using System.Net.Http;
using System.Threading;
using ZentaNor.Decorators.Contract.Attributes;
using ZentaNor.Rest.Contracts.Controllers.V1;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.RequestParameters;
using ZentaNor.Rest.Infrastructure.netfx.System;
using ZentaNor.Rest.V1.Parameters;
using NdSecurityTemplate = ZentaNor.Rest.Client.DTO.NdSecurityTemplate;

namespace ZentaNor.Rest.V1.Controllers
{
    public class Cabinet: ICabinet, IControllerMetadata
    {
        /// <summary>
        /// Path segments appended after the cabinet id, e.g. id "C1" with InfoUriPart gives the
        /// parts "C1" then "info".
        /// </summary>
        private const string InfoUriPart = "info";
        private const string AttributesUriPart = "customAttributes";
        private const string FoldersUriPart = "folders";
        private const string SettingsUriPart = "settings";
        private const string MembershipUriPart = "membership";
        private const string SecurityTemplatesUriPart = "securityTemplates";
        private const string ProfileTemplatesUriPart = "profileTemplates";
        /// <summary>
        /// Supplies a new request builder for each call, so requests never share builder state.
        /// </summary>
        private readonly IRequestBuilderFactory requestBuilderFactory;
        /// <summary>
        /// Provides the HTTP client that every request here runs on, through GetDefaultClient.
        /// </summary>
        private readonly IClientProvider clientProvider;

        /// <summary>
        /// Both dependencies are stored as given, without any null check.
        /// </summary>
        public Cabinet(IRequestBuilderFactory requestBuilderFactory, IClientProvider clientProvider)
        {
            this.requestBuilderFactory = requestBuilderFactory;
            this.clientProvider = clientProvider;
        }

        /// <summary>
        /// Exposed through IControllerMetadata and read when the builder is seeded with
        /// SetInitialData(this).
        /// </summary>
        public ApiVersion ApiVersion
        {
            get { return ApiVersion.V1; }
        }

        public string BaseUrlPart => "Cabinet";

        /// <summary>
        /// Fetches the cabinet's custom attribute definitions as an array. The cancellation token
        /// is passed through to Execute.
        /// </summary>
        public OperationResult<NdCustomAttrInfo[]> GetCabinetAttributes(string parentCabinetId,
            CancellationToken token = default)
        {
            Guard.NotNullOrEmpty(() => parentCabinetId, parentCabinetId);

            // The id must be added before the segment, because parts are appended in call order.
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(parentCabinetId)
                .AddUriPart(AttributesUriPart);

            return builder
                .Build<NdCustomAttrInfo[]>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// Unlike the other methods, this one takes no token, and it adds
        /// $select=standardAttributes to the folders request.
        /// </summary>
        public OperationResult<NdList> GetCabinetFolders(string parentCabinetId)
        {
            Guard.NotNullOrEmpty(() => parentCabinetId, parentCabinetId);
            
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(parentCabinetId)
                .AddUriPart(FoldersUriPart)
                .AddQueryParameter(new SelectParameter().AppendValue(SelectParameter.StandardAttributes));

            return builder
                .Build<NdList>()
                .Execute(clientProvider.GetDefaultClient());
        }

        
        /// <summary>
        /// Returns the info resource for the cabinet, with the token passed to Execute.
        /// </summary>
        [SettingsCacheMethod]
        public OperationResult<NdCabinetInfo> GetCabinetInfo(string id, CancellationToken token = default)
        {
            Guard.NotNullOrEmpty(() => id, id);
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(id)
                .AddUriPart(InfoUriPart);

            return builder
                .Build<NdCabinetInfo>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

     
        /// <summary>
        /// Returns the settings resource for the cabinet. It has the same shape as GetCabinetInfo,
        /// with a different segment and result type.
        /// </summary>
        [SettingsCacheMethod]
        public OperationResult<NdCabinetSettings> GetCabinetSettings(string id, CancellationToken token = default)
        {
            Guard.NotNullOrEmpty(() => id, id);
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(id)
                .AddUriPart(SettingsUriPart);

            return builder
                .Build<NdCabinetSettings>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// Returns the cabinet's members as an array of document permissions.
        /// </summary>
        public OperationResult<NdDocumentPermission[]> GetCabinetMembership(string id, CancellationToken token = default)
        {
            Guard.NotNullOrEmpty(() => id, id);
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(id)
                .AddUriPart(MembershipUriPart);

            return builder
                .Build<NdDocumentPermission[]>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// Always adds bypasscache=true. The optional loadDisplayNames comes after the token, so
        /// callers must pass a token, or name the argument, to set it.
        /// </summary>
        [SettingsCacheMethod]
        public OperationResult<NdSecurityTemplate[]> GetCabinetSecurityTemplates(string cabinetId,
            CancellationToken token = default, bool loadDisplayNames = false)
        {
            Guard.NotNullOrEmpty(() => cabinetId, cabinetId);
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(cabinetId)
                .AddUriPart(SecurityTemplatesUriPart)
                .AddQueryParameter(new RequestParameter<bool>("bypasscache", true, false));
            // dispNames=true is added only on request. Otherwise the parameter is omitted rather
            // than sent as false.
            if (loadDisplayNames)
            {
                builder.AddQueryParameter(new RequestParameter<bool>("dispNames", true, false));
            }
            return builder
                .Build<NdSecurityTemplate[]>()
                .Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Profile templates are requested with bypasscache=true in the same way as security
        /// templates, but with no display-name option.
        /// </summary>
        [SettingsCacheMethod]
        public OperationResult<NdProfileTemplate[]> GetCabinetProfileTemplates(string cabinetId,
            CancellationToken token = default)
        {
            Guard.NotNullOrEmpty(() => cabinetId, cabinetId);
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(cabinetId)
                .AddUriPart(ProfileTemplatesUriPart)
                .AddQueryParameter(new RequestParameter<bool>("bypasscache", true, false));

            return builder
                .Build<NdProfileTemplate[]>()
                .Execute(clientProvider.GetDefaultClient());
        }
    }
}

/*
 * Wraps the V2 user endpoints. Each method takes a builder from the request builder factory and
 * seeds it with this controller through SetInitialData. It then sets the HTTP verb and appends
 * path segments in call order. Query or body parameters are added only for the inputs that were
 * given. Finally it builds the request with the expected response type and executes it on the
 * default client with the caller's cancellation token. The two injected services are the only
 * state, and nothing is kept between calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using ZentaNor.Decorators.Contract.Attributes;
using ZentaNor.Rest.Contracts.Controllers.V2;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.V2.Parameters;
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V2.Controllers
{
    public class User : IUser, IControllerMetadata
    {
        /// <summary>
        /// Path segments. DefaultProfileUriPart holds a slash, so one AddUriPart call adds two
        /// levels.
        /// </summary>
        private const string TemplatesUriPart = "templates";
        private const string MembershipUriPart = "membership";
        private const string DefaultProfileUriPart = "profile/default";
        private const string RecentUriPart = "recent";
        private const string WorkspacesUriPart = "workspaces";
        private const string FavoriteUriPart = "favorites";
        private const string AdvancedAuthenticationUriPart = "apa";
        private const string EnvironmentIdUriPart = "eid";
        private const string LocationsUriPart = "locations";

        /// <summary>
        /// The factory supplies the builder at the start of each call, and the provider's default
        /// client sends every request.
        /// </summary>
        private readonly IRequestBuilderFactory requestBuilderFactory;
        private readonly IClientProvider clientProvider;

        public User(
            IRequestBuilderFactory requestBuilderFactory,
            IClientProvider clientProvider)
        {
            this.requestBuilderFactory = requestBuilderFactory;
            this.clientProvider = clientProvider;
        }

        /// <summary>
        /// These are the IControllerMetadata values that the controller offers when it passes
        /// itself to SetInitialData(this).
        /// </summary>
        public ApiVersion ApiVersion => ApiVersion.V2;
        public string BaseUrlPart => "User";

        [ContentCacheMethod]
        public OperationResult<List<DefaultCabinetTemplate>> GetDefaultTemplate(string cabinetId, CancellationToken token = default)
        {
            // Requests templates/{cabinetId}/profile/default. cabinetId is appended without a
            // check, so a null or empty id goes to AddUriPart as it is.
            return requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(TemplatesUriPart)
                .AddUriPart(cabinetId)
                .AddUriPart(DefaultProfileUriPart)
                .Build<List<DefaultCabinetTemplate>>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        [SettingsCacheMethod]
        public OperationResult<MembershipModel> GetMembership(IList<OptionalAttributes> select = null, IEnumerable<Membership> membership = null, CancellationToken token = default(CancellationToken))
        {
            var requestBuilder = requestBuilderFactory.Get()
                                                      .SetInitialData(this)
                                                      .SetMethod(HttpMethod.Get)
                                                      .AddUriPart(MembershipUriPart);

            // Select and membership filters are added only when they are non-empty, so null and an
            // empty list both send no parameter.
            if (select != null && select.Any())
            {
                requestBuilder.AddQueryParameter(new SelectParameter().AppendValue(select));
            }

            if (membership != null && membership.Any())
            {
                requestBuilder.AddQueryParameter(new MembershipParameter().AppendValue(membership));
            }

            return requestBuilder.Build<MembershipModel>()
                                 .Execute(clientProvider.GetDefaultClient(), token);
        }

        [SettingsCacheMethod]
        public OperationResult<ListViewResponse> GetRecentWorkspaces(string cabinetId = null, IList<OptionalAttributes> select = null, CancellationToken token = default(CancellationToken))
        {
            var request = requestBuilderFactory.Get();

            request
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(RecentUriPart)
                .AddUriPart(WorkspacesUriPart);

            // A blank cabinetId leaves the path at recent/workspaces; otherwise the id becomes a
            // third segment.
            if (!string.IsNullOrWhiteSpace(cabinetId))
            {
                request.AddUriPart(cabinetId);
            }

            // Only a null select falls back to Permissions; an empty list is passed to AppendValue
            // unchanged.
            var selectParameter = new SelectParameter().AppendValue(select ?? new List<OptionalAttributes> { OptionalAttributes.Permissions });

            request.AddQueryParameter(selectParameter);
            // The ordering parameter is always sent, with OrderByParameter.NoneValue.
            request.AddQueryParameter(new OrderByParameter(OrderByParameter.NoneValue));

            return request.Build<ListViewResponse>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        [SettingsCacheMethod]
        public OperationResult<ListViewResponse> GetFavorites(IList<OptionalAttributes> select, IEnumerable<string> filterExtensions, FilterType filterType, string cabinetId = null, int? top = null, string skipToken = null, CancellationToken token = default)
        {
            var request = requestBuilderFactory.Get()
               .SetInitialData(this)
               .SetMethod(HttpMethod.Get)
               .AddUriPart(FavoriteUriPart);

            // The cabinet narrows the favorites as a path segment, which is skipped when the id is
            // null or whitespace.
            if (!string.IsNullOrWhiteSpace(cabinetId))
            {
                request.AddUriPart(cabinetId);
            }

            if (select != null && select.Any())
            {
                request.AddQueryParameter(new SelectParameter().AppendValue(select));
            }

            // filtertype is sent only together with the extensions, so filterType has no effect
            // when no extensions are given; it travels as the enum's text form.
            if (filterExtensions != null && filterExtensions.Any())
            {
                request.AddQueryParameter(new FilterParameter().AddExtensions(filterExtensions, true)).AddQueryParameter(new RequestParameter<string>("filtertype", filterType.ToString()));
            }

            // Checking HasValue means a top of 0 is still sent.
            if (top.HasValue)
            {
                request.AddQueryParameter(new TopParameter(top.Value));
            }

            // Whitespace-only skip tokens are dropped, like null ones.
            if (!string.IsNullOrWhiteSpace(skipToken))
            {
                request.AddQueryParameter(new SkipTokenParameter(skipToken));
            }

            return request.Build<ListViewResponse>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        public OperationResult<ListViewResponse> GetRecentLocations(IList<OptionalAttributes> select, string cabinetId = null, CancellationToken token = default)
        {
            var request = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(RecentUriPart)
                .AddUriPart(LocationsUriPart);

            if (select != null && select.Any())
            {
                request.AddQueryParameter(new SelectParameter().AppendValue(select));
            }

            // Here the cabinet travels as the cabinet query parameter, not as a path segment as it
            // does in GetRecentWorkspaces.
            if (!string.IsNullOrWhiteSpace(cabinetId))
            {
                request.AddQueryParameter(new RequestParameter<string>("cabinet", cabinetId));
            }

            return request.Build<ListViewResponse>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        [SettingsCacheMethod]
        public OperationResult<bool> GetAdvancedAuthenticationEnabled(CancellationToken token = default)
        {
            // The response body is read as a single bool.
            return requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(AdvancedAuthenticationUriPart)
                .Build<bool>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        [SettingsCacheMethod]
        public OperationResult<NdSessionValueInfo> GetNdClickSessionValue(string eId, CancellationToken token = default)
        {
            var request = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(EnvironmentIdUriPart);

            // eId is always appended, giving eid/{eId}; unlike cabinetId in other methods, it is
            // not checked for blank values.
            request.AddUriPart(eId);

            return request.Build<NdSessionValueInfo>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        public OperationResult PostFavorites(string action, string envelopeId, string userId = null,
            string category = null, string insertAfter = null, int? insertAt = null, string sort = null, CancellationToken token = default)
        {
            var requestBuilder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Post);

            // A userId becomes the first segment, giving {userId}/favorites. IsNullOrEmpty is used
            // here, so a whitespace-only id is still appended.
            if (!string.IsNullOrEmpty(userId))
            {
                requestBuilder.AddUriPart(userId);
            }

            // action and id are always placed in the body; the remaining values are added only
            // when supplied.
            requestBuilder.AddUriPart(FavoriteUriPart).AddBodyParameter(new RequestParameter<string>("action", action)).AddBodyParameter(new RequestParameter<string>("id", envelopeId));

            if (!string.IsNullOrEmpty(category))
            {
                requestBuilder.AddBodyParameter(new RequestParameter<string>("category", category));
            }

            if (!string.IsNullOrEmpty(insertAfter))
            {
                requestBuilder.AddBodyParameter(new RequestParameter<string>("insertafter", insertAfter));
            }

            // A non-null insertAt is sent even when it is 0.
            if (insertAt != null)
            {
                requestBuilder.AddBodyParameter(new RequestParameter<int>("insertAt", (int)insertAt));
            }

            if (!string.IsNullOrEmpty(sort))
            {
                requestBuilder.AddBodyParameter(new RequestParameter<string>("sort", sort));
            }

            // The response is built with object as its type, and the caller receives it as a plain
            // OperationResult.
            return requestBuilder.Build<object>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }
    }
}

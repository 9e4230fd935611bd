/*
 * Wraps the container endpoints of the REST API: search, reading and writing info, listing
 * sub-containers and content, summaries, deletion, per-user access, ancestry and inherited ACL.
 * Each call takes a fresh builder, seeds it with this instance and adds the HTTP method and URI
 * segments, starting with the container id. Optional parameters are attached only when the caller
 * supplied usable values, then a typed request is built and executed on the default client.
 * UpdateContainerInfo, DeleteContainer and SetContainerInfo take no cancellation token. The string
 * constants hold the shared info, access, ancestry and aclInheritance segments.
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
using ZentaNor.Rest.Infrastructure.ContentFormatters;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.netfx.System;
using ZentaNor.Rest.Infrastructure.Providers;
using ZentaNor.Rest.Infrastructure.RequestParameters;
using ZentaNor.Rest.V2.Parameters;

namespace ZentaNor.Rest.V2.Controllers
{
    public class Container : IContainer, IControllerMetadata
    {
        private const string InfoUriPart = "info";
        private const string AccessUriPart = "access";
        private const string AncestryUriPart = "ancestry";
        private const string AclInheritanceUriPart = "aclInheritance";
        private readonly IClientProvider clientProvider;
        private readonly IContentFormattersFactory contentFormattersFactory;
        private readonly IRequestBuilderFactory requestBuilderFactory;

        public Container(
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
        public string BaseUrlPart => "container";

        [ContentCacheMethod]
        public OperationResult<SearchListViewResponse> Search(SearchRequest request, CancellationToken token = default(CancellationToken))
        {
            // request must be non-null because its ContainerId supplies the first URI segment. The
            // whole SearchRequest then goes into the POST body as one unnamed parameter,
            // serialized by the JSON multi-object formatter.
            return requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Post)
                .AddUriPart(request.ContainerId)
                .AddUriPart("search")
                .AddBodyParameter(new RequestParameter<SearchRequest>(string.Empty, request, true))
                .SetContentFormatter(contentFormattersFactory.GetSpecific<JsonMultiObjectFormatter>())
                .Build<SearchListViewResponse>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        [ContentCacheMethod]
        public OperationResult<DocumentModel> Info(string containerId,
            IEnumerable<OptionalAttributes> attributesToReturn, string parentId = null,
            CancellationToken token = default(CancellationToken))
        {
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(containerId)
                .AddUriPart(InfoUriPart);

            // The select query is added only for a non-null, non-empty list, so null or an empty
            // list sends the info request with no select parameter.
            if ((attributesToReturn != null) && attributesToReturn.Any())
            {
                builder.AddQueryParameter(new SelectParameter()
                    .AppendValue(attributesToReturn));
            }
            return builder.Build<DocumentModel>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        [ContentCacheMethod]
        public OperationResult<ListViewResponse> GetSubContainers(string containerId, bool recursive, int max,
            string skipToken, CancellationToken token = default(CancellationToken))
        {
            // The flag and the limit become path segments, not query values. For example,
            // recursive true and max 50 give containerId, sub, True, 50, since bool.ToString
            // yields True or False.
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(containerId)
                .AddUriPart("sub")
                .AddUriPart(recursive.ToString())
                .AddUriPart(max.ToString());

            // This is checked with IsNullOrEmpty, so a whitespace-only token is still sent, unlike
            // in GetContent, which skips blank tokens. The parameter type is the V1 skip-token
            // class, named in full.
            if (!string.IsNullOrEmpty(skipToken))
            {
                builder.AddQueryParameter(new V1.Parameters.SkipTokenParameter(skipToken));
            }

            return builder.Build<ListViewResponse>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        [ContentCacheMethod]
        public OperationResult<ListViewResponse> GetContent(string containerId, int? top, string skiptoken,
            IEnumerable<int> attributeIds, IEnumerable<string> filterExtensions, FilterType filterType = FilterType.Whitelist,
            IList<OptionalAttributes> select = null, int? sortingField = null, SortingDirection? sortingDirection = null,
            CancellationToken token = default(CancellationToken))
        {
            // The multipart formatter is set first, and every listing option below is added as a
            // body parameter of this POST.
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetContentFormatter(new MultipartFormatter())
                .SetMethod(HttpMethod.Post)
                .AddUriPart(containerId);

            // A null select falls back to SelectParameter.DefaultDocumentListAttributes; an empty
            // list is kept as given.
            var attrs = select ?? SelectParameter.DefaultDocumentListAttributes;
            var selectParam = new SelectParameter().AppendValue(attrs);

            // Numeric attribute ids are appended to the same select parameter, so one select value
            // carries both the named attributes and the ids.
            if ((attributeIds != null) && attributeIds.Any())
            {
                selectParam.AppendValue(attributeIds);
            }
            builder.AddBodyParameter(selectParam);

            // Any supplied top is sent, including 0; only null leaves it out.
            if (top.HasValue)
            {
                builder.AddBodyParameter(new TopParameter(top.Value));
            }

            if (!string.IsNullOrWhiteSpace(skiptoken))
            {
                builder.AddBodyParameter(new SkipTokenParameter(skiptoken));
            }

            // filterType is sent only together with at least one extension, so with null or empty
            // filterExtensions the filter type is dropped as well.
            if ((filterExtensions != null) && filterExtensions.Any())
            {
                builder.AddBodyParameter(new FilterParameter()
                        .AddExtensions(filterExtensions, true))
                    .AddBodyParameter(new RequestParameter<string>("filtertype", filterType.ToString()));
            }

            // Ordering needs both parts; for example, sortingField 3 with a null direction sends
            // no order-by parameter.
            if (sortingField.HasValue && sortingDirection.HasValue)
            {
                builder.AddBodyParameter(new OrderByParameter(sortingField.Value, sortingDirection.Value));
            }

            return builder.Build<ListViewResponse>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        [ContentCacheMethod]
        public OperationResult<ListViewResponse> GetContainerSummaryContainers(string containerId,
            ListViewRequest listViewRequest, IList<OptionalAttributes> select = null,
            CancellationToken token = default(CancellationToken))
        {
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(containerId)
                .AddUriPart("summary")
                .AddUriPart("containers");

            // Unlike in GetContent, select goes into the query string of a GET here, with the same
            // default when select is null.
            var attrs = select ?? SelectParameter.DefaultDocumentListAttributes;
            var selectParam = new SelectParameter().AppendValue(attrs);
            builder.AddQueryParameter(selectParam);

            return builder.Build<ListViewResponse>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        public OperationResult<ListViewResponse> UpdateContainerInfo(string containerId, string name, string description,
            string orderBy, IList<OptionalAttributes> select = null, ContainerOptions option = ContainerOptions.None)
        {
            var builder = requestBuilderFactory.Get();
            builder.SetInitialData(this)
                .SetMethod(HttpMethod.Put)
                .AddUriPart(containerId)
                .AddUriPart(InfoUriPart);

            // The option is always sent, None included. Name and description below are added only
            // when non-blank, so blank input is left out of the request rather than sent as an
            // empty value.
            builder.AddBodyParameter(new OptionParameter(option));

            if (!string.IsNullOrWhiteSpace(name))
            {
                builder.AddBodyParameter(new NameParameter(name));
            }

            if (!string.IsNullOrWhiteSpace(description))
            {
                builder.AddBodyParameter(new DescriptionParameter(description));
            }

            var attrs = select ?? SelectParameter.DefaultDocumentListAttributes;
            var selectParam = new SelectParameter().AppendValue(attrs);
            builder.AddBodyParameter(selectParam);

            // orderBy is a raw string here, passed to the OrderByParameter constructor that takes
            // text rather than a field number and a direction.
            if (!string.IsNullOrWhiteSpace(orderBy))
            {
                builder.AddBodyParameter(new OrderByParameter(orderBy));
            }
            // This PUT serializes its body parameters with the JSON single-object formatter from
            // the factory.
            builder.SetContentFormatter(contentFormattersFactory.GetSpecific<JsonSingleObjectFormatter>());

            return builder.Build<ListViewResponse>()
                .Execute(clientProvider.GetDefaultClient());
        }

        public OperationResult<DeleteResponse> DeleteContainer(string id,
            DeleteOption deleteOption = DeleteOption.DefaultForDocument)
        {
            var builder = requestBuilderFactory.Get();
            // The DeleteOption is sent as its integer value under the options query key.
            builder.SetInitialData(this)
                .SetMethod(HttpMethod.Delete)
                .AddUriPart(id)
                .AddQueryParameter(new RequestParameter<int>("options", (int)deleteOption));

            return builder.Build<DeleteResponse>().Execute(clientProvider.GetDefaultClient());
        }

        [ContentCacheMethod]
        public OperationResult<List<ContainerPermission>> Access(string containerId, string userId,
            CancellationToken token = default(CancellationToken))
        {
            var builder = requestBuilderFactory.Get();
            // The user id is the last path segment, giving containerId, access, userId.
            builder.SetInitialData(this)
                   .SetMethod(HttpMethod.Get)
                   .AddUriPart(containerId)
                   .AddUriPart(AccessUriPart)
                   .AddUriPart(userId);

            return builder.Build<List<ContainerPermission>>().Execute(clientProvider.GetDefaultClient());
        }

        public OperationResult<List<BasicContainerInformation>> GetAncestry(string containerId,
            string parentLocationId = null)
        {
            var builder = requestBuilderFactory.Get();
            builder.SetInitialData(this)
                   .SetMethod(HttpMethod.Get)
                   .AddUriPart(containerId)
                   .AddUriPart(AncestryUriPart);

            // Only null leaves out the extra segment; an empty string is still passed to
            // AddUriPart.
            if (parentLocationId != null)
            {
                builder.AddUriPart(parentLocationId);
            }

            return builder.Build<List<BasicContainerInformation>>().Execute(clientProvider.GetDefaultClient());
        }

        public OperationResult<DocumentModel> SetContainerInfo(string containerId, string attributesString,
            string name, IEnumerable<OptionalAttributes> attributesToReturn)
        {
            // containerId must be non-null and non-empty. The select query is added
            // unconditionally, while name and customAttributes go in the query string only when
            // non-blank.
            Guard.NotNullOrEmpty(() => containerId, containerId);
            var builder = requestBuilderFactory.Get();
            builder.SetInitialData(this)
                   .SetMethod(HttpMethod.Put)
                   .AddUriPart(containerId)
                   .AddUriPart(InfoUriPart)
                   .AddQueryParameter(new SelectParameter()
                        .AppendValue(attributesToReturn));

            if (!string.IsNullOrWhiteSpace(name))
            {
                builder.AddQueryParameter(new RequestParameter<string>("name", name));
            }

            if (!string.IsNullOrWhiteSpace(attributesString))
            {
                builder.AddQueryParameter(new RequestParameter<string>("customAttributes", attributesString));
            }

            builder.SetContentFormatter(contentFormattersFactory.GetSpecific<JsonSingleObjectFormatter>());
            return builder.Build<DocumentModel>().Execute(clientProvider.GetDefaultClient());
        }

        public OperationResult<AclInheritanceResponse> GetInheritedACL(string containerId, IList<ProfileValue> attributes,
            CancellationToken token = default(CancellationToken))
        {
            var builder = requestBuilderFactory.Get();
            builder.SetInitialData(this)
                   .SetMethod(HttpMethod.Post)
                   .AddUriPart(containerId)
                   .AddUriPart(AclInheritanceUriPart);

            // Profile values with a null or empty Value are dropped; for example, A with x and B
            // with an empty value give a body with A only. If nothing remains, or attributes is
            // null, the POST carries no body parameter and no formatter is set here.
            var nonEmpty = attributes?.Where(attribute => !string.IsNullOrEmpty(attribute.Value)).ToList();
            if (nonEmpty != null && nonEmpty.Any())
            {
                // This formatter is constructed directly, not taken from the factory used
                // elsewhere in this class.
                builder.AddBodyParameter(new RequestParameter<IEnumerable<ProfileValue>>("profileAttributes", nonEmpty))
                       .SetContentFormatter(new JsonSingleObjectFormatter());
            }

            return builder.Build<AclInheritanceResponse>().Execute(clientProvider.GetDefaultClient(), token);
        }
    }
}

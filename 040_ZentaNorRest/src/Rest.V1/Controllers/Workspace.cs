/*
 * Builds and sends the V1 REST calls for workspaces: it lists content and documents, reads and
 * sets the access list, reads info, adds a workspace to favorites or recent, deletes, files a
 * document and fetches grant-access request info. Each public method guards its identifier, takes
 * a fresh builder from the factory, seeds it with this controller through SetInitialData, appends
 * URI parts and query or body parameters, builds a typed operation and runs it on the default
 * client. Overloads that take a cabinet id and profile attribute values first compose a path-style
 * identifier with the private helper. That identifier then goes where a workspace id would.
 */
namespace ZentaNor.Rest.V1.Controllers
{
    using ZentaNor.Client.Common.Extensions;
    using Contracts.Controllers.V1;
    using Contracts.Enums;
    using Contracts.Models;
    using Contracts.Models.V1;
    using Decorators.Contract.Attributes;
    using ZentaNor.Rest.Client.Helpers;
    using Infrastructure.Helpers;
    using Infrastructure.Interfaces;
    using ZentaNor.Contexts;
    using Parameters;
    using Parameters.Helpers;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using Infrastructure.RequestParameters;
    using Rest.V1.Controllers.Helpers;
    using static Infrastructure.netfx.System.Guard;

    /// <summary>
    /// Each request builder receives this instance through SetInitialData(this), as a controller
    /// whose ApiVersion and BaseUrlPart are declared below.
    /// </summary>
    public class Workspace : IWorkspace, IControllerMetadata
    {
        private const string AclUriPart = "acl";
        /// <summary>
        /// Also used as the name of the boolean body parameter sent with the favorites and recent
        /// calls.
        /// </summary>
        private const string InfoUriPart = "info";
        private const string DocumentsUriPart = "documents";
        private const string GrantAccessRequestInfoUriPart = "grant_access_request_info";

        /// <summary>
        /// Stores the dependencies as given, with no null checks. Every request method relies on
        /// all four.
        /// </summary>
        public Workspace(IRequestBuilderFactory requestBuilderFactory,
            IClientProvider clientProvider,
            IParameterHelper parameterHelper,
            IExecutionHelper executionHelper)
        {
            this.requestBuilderFactory = requestBuilderFactory;
            this.clientProvider = clientProvider;
            this.parameterHelper = parameterHelper;
            this.executionHelper = executionHelper;
        }

        public ApiVersion ApiVersion { get; } = ApiVersion.V1;
        /// <summary>
        /// nameof gives the class name, so renaming the class changes this value.
        /// </summary>
        public string BaseUrlPart { get; } = nameof(Workspace);

        [ContentCacheMethod]
        public OperationResult<NdList> GetWorkspaceContent(string workspaceId
            , bool useLongName = false
            , string containerTypeFilter = null
            , CancellationToken token = default)
        {
            NotNullOrEmpty(() => workspaceId, workspaceId);

            var request = requestBuilderFactory.Get();
            request.SetInitialData(this).SetMethod(HttpMethod.Get)
                .AddUriPart(workspaceId);
            // Only the standard attribute set is selected here, with no custom profile attributes.
            var selectParameter = new SelectParameter()
                .AppendValue(SelectParameter.StandardAttributes);
            request.AddQueryParameter(selectParameter)
                 .AddQueryParameter(new UseLongNameParameter(useLongName));

            // A null, empty or whitespace filter adds no filter. The helper can also return null,
            // and in that case the request goes out unfiltered.
            if (!string.IsNullOrWhiteSpace(containerTypeFilter))
            {
                var isFolderFilter = parameterHelper.GetExtensionsFilter(containerTypeFilter, FilterParameter.ContainerExtensions);
                if (isFolderFilter != null)
                {
                    request.AddQueryParameter(isFolderFilter);
                }
            }

            // Runs directly on the client, unlike GetWorkspaceDocuments, which goes through the
            // execution helper.
            return request.Build<NdList>().Execute(clientProvider.GetDefaultClient(), token);
        }

        public OperationResult<NdContentItemsListWithAttributes> GetWorkspaceDocuments(string workspaceId,
            string documentTypeFilter,
            string skipToken,
            List<int> profileAttributeIdsToLoad,
            CancellationToken token = default)
        {
            NotNullOrEmpty(() => workspaceId, workspaceId);

            var request = requestBuilderFactory.Get();
            // Page size is fixed at 20. Later pages are reached with the skip token below.
            request.SetInitialData(this).SetMethod(HttpMethod.Get)
                .AddUriPart(workspaceId).AddUriPart(DocumentsUriPart).AddQueryParameter(new TopParameter(20));
            // Selects the standard attributes, then the requested custom profile attributes, then
            // CheckedOutBy, appended in that order.
            var selectParameter = new SelectParameter()
            .AppendValue(SelectParameter.StandardAttributes)
            .AddCustomAttributes(profileAttributeIdsToLoad)
            .AppendValue(SelectParameter.CheckedOutBy);
            request.AddQueryParameter(selectParameter);
            // The first page sends no skip token. A continuation page sends the token returned by
            // the earlier call.
            if (!string.IsNullOrWhiteSpace(skipToken))
            {
                var skipTokenParameter = new SkipTokenParameter(skipToken);
                request.AddQueryParameter(skipTokenParameter);
            }
            
            // Unlike GetWorkspaceContent, the filter string is not checked for blank here. It goes
            // to the helper as is, and a null result means no filter.
            var filter = parameterHelper.GetExtensionsFilter(documentTypeFilter, FilterParameter.ContainerExtensions);
            if (filter != null)
            {
                request.AddQueryParameter(filter);
            }

            var operation = request.Build<NdContentItemsListWithAttributes>();

            // The flag is true only for a non-null list with at least one id. For example, null
            // gives false, an empty list gives false and [5] gives true.
            return executionHelper.ExecuteContainerContentRequest(operation,
                profileAttributeIdsToLoad?.Any() ?? false,
                clientProvider.GetDefaultClient(),
                token);
        }

        public OperationResult<NdDocumentPermission[]> GetWorkspacePermissions(string workspaceId, CancellationToken token = default)
        {
            NotNullOrEmpty(() => workspaceId, workspaceId);

            // GET {workspaceId}/acl returns the permissions as an array.
            return requestBuilderFactory.Get().SetInitialData(this).SetMethod(HttpMethod.Get)
                .AddUriPart(workspaceId).AddUriPart(AclUriPart)
                .Build<NdDocumentPermission[]>().Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// Posts the permissions to the same acl path that GetWorkspacePermissions reads. The typed
        /// result is wrapped in a non-generic OperationResult.
        /// </summary>
        public OperationResult SetWorkspaceAcl(string workspaceId, IEnumerable<NdDocumentPermission> acl)
        {
            NotNullOrEmpty(() => workspaceId, workspaceId);

            var parameter = new AccessControlListParameter().SetPermissions(acl);

            return new OperationResult(requestBuilderFactory.Get().SetInitialData(this).SetMethod(HttpMethod.Post)
                .AddUriPart(workspaceId).AddUriPart(AclUriPart).AddBodyParameter(parameter)
                .Build<object>().Execute(clientProvider.GetDefaultClient(), default));
        }

        public OperationResult<NdDocumentInformation> GetWorkspaceInfo(string workspaceId, CancellationToken token = default, bool useLongName = false)
        {
            NotNullOrEmpty(() => workspaceId, workspaceId);

            // The getDesc query flag is always true here. Only useLongName varies per call.
            return requestBuilderFactory.Get().SetInitialData(this).SetMethod(HttpMethod.Get)
                .AddUriPart(workspaceId).AddUriPart(InfoUriPart).AddQueryParameter(new RequestParameter<bool>("getDesc", true)).AddQueryParameter(new UseLongNameParameter(useLongName)).Build<NdDocumentInformation>().Execute(clientProvider.GetDefaultClient(), token);
        }

        [ContentCacheMethod]
        public OperationResult<NdDocumentInformation> GetWorkspaceInfo(string cabinetId, 
            string parentAttributeValue, 
            string childAttributeValue = null, 
            CancellationToken token = default, 
            bool useLongName = false)
        {
            NotNullOrEmpty(() => cabinetId, cabinetId);
            NotNullOrEmpty(() => parentAttributeValue, parentAttributeValue);

            // isGetRequest is true here and is forwarded to the URL encoding helper. For cabinet
            // "C1", parent "P" and no child, the id becomes "C1/" followed by the encoded "P".
            var workspaceId = GetWorkspaceIdByProfileAttributesValues(cabinetId, parentAttributeValue, childAttributeValue, isGetRequest: true);
            return GetWorkspaceInfo(workspaceId, token, useLongName);
        }

        public OperationResult<NdDocumentInformation> AddWorkspaceToFavorites(string workspaceId, CancellationToken token = default)
        {
            NotNullOrEmpty(() => workspaceId, workspaceId);

            // The target travels in the body as an action, an id and an info flag set to true. No
            // URI part beyond the base is added.
            var action = new ActionParameter(ActionParameter.AddToFavorite);
            var id = new IdParameter(workspaceId);
            var info = new RequestParameter<bool>(InfoUriPart, true);

            return requestBuilderFactory.Get().SetInitialData(this).SetMethod(HttpMethod.Post)
                 .AddBodyParameter(action)
                 .AddBodyParameter(id)
                 .AddBodyParameter(info)
                 .Build<NdDocumentInformation>()
                 .Execute(clientProvider.GetDefaultClient());
        }

        public OperationResult<NdDocumentInformation> AddWorkspaceToFavorites(string cabinetId, 
            string parentAttributeValue, 
            string childAttributeValue = null, 
            CancellationToken token = default)
        {
            NotNullOrEmpty(() => cabinetId, cabinetId);
            NotNullOrEmpty(() => parentAttributeValue, parentAttributeValue);

            // isGetRequest keeps its default of false here, so the attribute values go to the
            // encoding helper with a different flag than in the GetWorkspaceInfo overload.
            var workspaceId = GetWorkspaceIdByProfileAttributesValues(cabinetId, parentAttributeValue, childAttributeValue);
            return AddWorkspaceToFavorites(workspaceId, token);
        }

        public OperationResult<NdDocumentInformation> AddWorkspaceToRecent(string workspaceId, CancellationToken token = default)
        {
            NotNullOrEmpty(() => workspaceId, workspaceId);

            var action = new ActionParameter(ActionParameter.AddToRecent);
            var id = new IdParameter(workspaceId);
            var info = new RequestParameter<bool>(InfoUriPart, true);

            return requestBuilderFactory.Get().SetInitialData(this).SetMethod(HttpMethod.Post)
                 .AddBodyParameter(action)
                 .AddBodyParameter(id)
                 .AddBodyParameter(info)
                 .Build<NdDocumentInformation>()
                 .Execute(clientProvider.GetDefaultClient());
        }

        public OperationResult<NdDocumentInformation> AddWorkspaceToRecent(string cabinetId,
            string parentAttributeValue,
            string childAttributeValue = null,
            CancellationToken token = default)
        {
            NotNullOrEmpty(() => cabinetId, cabinetId);
            NotNullOrEmpty(() => parentAttributeValue, parentAttributeValue);

            // This overload builds the request inline, with the same action, id and info body as
            // the single-id AddWorkspaceToRecent, instead of delegating to it.
            var identifier = GetWorkspaceIdByProfileAttributesValues(cabinetId, parentAttributeValue, childAttributeValue);

            var action = new ActionParameter(ActionParameter.AddToRecent);
            var id = new IdParameter(identifier);
            var info = new RequestParameter<bool>(InfoUriPart, true);

            return requestBuilderFactory.Get().SetInitialData(this).SetMethod(HttpMethod.Post)
                 .AddBodyParameter(action)
                 .AddBodyParameter(id)
                 .AddBodyParameter(info)
                 .Build<NdDocumentInformation>()
                 .Execute(clientProvider.GetDefaultClient());
        }

        public OperationResult DeleteWorkspace(string workspaceId)
        {
            NotNullOrEmpty(() => workspaceId, workspaceId);

            // DELETE {workspaceId}. The response is built as NdDocumentInformation, but callers
            // receive only a non-generic OperationResult.
            return new OperationResult(requestBuilderFactory.Get().SetInitialData(this).SetMethod(HttpMethod.Delete)
                .AddUriPart(workspaceId)
                .Build<NdDocumentInformation>()
                .Execute(clientProvider.GetDefaultClient()));
        }

        public OperationResult FileDocumentToWorkspace(string workspaceId, string documentId, CancellationToken token = default)
        {
            // Only workspaceId is guarded. documentId goes straight to the parameter helper, which
            // builds the body.
            NotNullOrEmpty(() => workspaceId, workspaceId);

            return new OperationResult(requestBuilderFactory.Get().SetInitialData(this).SetMethod(HttpMethod.Post)
                .AddUriPart(workspaceId)
                .AddBodyParameter(parameterHelper.GetFileDocumentParameters(documentId))
                .Build<object>()
                .Execute(clientProvider.GetDefaultClient(), token));
        }

        public OperationResult<GrantAccessRequestInfo> GetWorkspaceGrantAccessRequestInfo(string cabinetId, string parentAttributeValue, string childAttributeValue, CancellationToken token = default)
        {
            NotNullOrEmpty(() => cabinetId, cabinetId);
            NotNullOrEmpty(() => parentAttributeValue, parentAttributeValue);

            var workspaceId = GetWorkspaceIdByProfileAttributesValues(cabinetId, parentAttributeValue, childAttributeValue, isGetRequest: true);

            // The path is the composed identifier followed by grant_access_request_info, for
            // example {cabinet}/{parent}/{child}/grant_access_request_info.
            return requestBuilderFactory.Get().SetInitialData(this).SetMethod(HttpMethod.Get)
                .AddUriPart(workspaceId)
                .AddUriPart(GrantAccessRequestInfoUriPart)
                .Build<GrantAccessRequestInfo>()
                .Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// Composes "cabinetId/parent" or "cabinetId/parent/child". The cabinet id is appended
        /// unencoded, while both attribute values pass through the URL encoding helper with
        /// isGetRequest. The child segment is added only when childAttributeValue is non-empty.
        /// </summary>
        private string GetWorkspaceIdByProfileAttributesValues(string cabinetId, string parentAttributeValue, string childAttributeValue, bool isGetRequest = false)
        {
            var uri = new StringBuilder();

            uri.Append(cabinetId).Append('/').Append(UrlEncodingHelper.GetUrlEncodedAttributeValue(parentAttributeValue, isGetRequest));

            if (!string.IsNullOrEmpty(childAttributeValue))
            {
                uri.Append('/').Append(UrlEncodingHelper.GetUrlEncodedAttributeValue(childAttributeValue, isGetRequest));
            }

            return uri.ToString();
        }

        /// <summary>
        /// Injected once in the constructor and shared read-only by every request method.
        /// </summary>
        private readonly IRequestBuilderFactory requestBuilderFactory;
        private readonly IClientProvider clientProvider;
        private readonly IParameterHelper parameterHelper;
        private readonly IExecutionHelper executionHelper;
    }
}

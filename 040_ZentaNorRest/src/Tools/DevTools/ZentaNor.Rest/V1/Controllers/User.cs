using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using ZentaNor.Decorators.Contract.Attributes;
using ZentaNor.Rest.Contracts.Controllers.V1;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.RequestParameters;
using ZentaNor.Rest.V1.Controllers.Helpers;
using ZentaNor.Rest.V1.Parameters;
using ZentaNor.Rest.V1.Parameters.Helpers;
using static System.String;

using static ZentaNor.Rest.Infrastructure.netfx.System.Guard;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.Rest.V1.Controllers
{
    /// <summary>
    /// Controller for the "User" resource of API V1. Each method builds one request through
    /// SetInitialData(this), which passes ApiVersion and BaseUrlPart along with it. Each method
    /// then appends its own URI parts and runs the request on the default client.
    /// </summary>
    public class User : IUser, IControllerMetadata
    {
        /// <summary>
        /// These constants are URI segments appended after the base part. Changing one changes the
        /// endpoint path the server sees.
        /// </summary>
        private const string FavoriteWorkspacesUriPart = "wsFav";
        private const string GroupsUriPart = "groups";
        private const string HomePageUriPart = "homePage";
        private const string InfoUriPart = "info";
        private const string RecentLocationsUriPart = "recentLocations";
        private const string RecentWorkspacesUriPart = "wsRecent";
        private const string RecentAccessedUriPart = "recentlyAccessedDocs";
        private const string RecentlyAddedUriPart = "recentlyAddedDocs";
        private const string RecentlyEditedUriPart = "recentlyEditedDocs";
        private const string RecentlyOpenedUriPart = "recentlyOpenedDocs";
        private const string CabinetsUriPart = "cabinets";

        private readonly IRequestBuilderFactory requestBuilderFactory;
        private readonly IClientProvider clientProvider;
        private readonly IParameterHelper parameterHelper;
        private readonly IExecutionHelper executionHelper;

        public User(IRequestBuilderFactory requestBuilderFactory, IClientProvider clientProvider, IParameterHelper parameterHelper, IExecutionHelper executionHelper)
        {
            // All four dependencies are used on the request paths: the factory creates builders,
            // the client provider supplies the default client, and the two helpers build filters
            // and run content requests.
            this.requestBuilderFactory = requestBuilderFactory;
            this.clientProvider = clientProvider;
            this.parameterHelper = parameterHelper;
            this.executionHelper = executionHelper;
        }

        public ApiVersion ApiVersion => ApiVersion.V1;

        /// <summary>
        /// nameof ties the base URL part to the class name, so renaming the class changes every
        /// request path this controller builds.
        /// </summary>
        public string BaseUrlPart => nameof(User);

        /// <summary>
        /// Call ZentaNor' homePage End Point.
        /// </summary>
        /// <returns>NdContentItemsListWithAttributes Object</returns>
        /// <param name="documentTypeFilter">A string of valid, semi-colon delimited file extensions preceded by a dot. Identifies which documents to be returned back in the search results. If this parameter is not passed, these extensions will be used instead (which correspond to documents that can be viewed online): .docx;.docm;.xlsx;.xlsm;.pptm;.pptx;.pdf;.txt. For example: /search/search?filter=.docx;.xlsx </param>
        /// <param name="bypassCache">Can be set to TRUE if the consumer needs to disable the cache for the ZentaNor resource request.</param>
        /// <param name="profileAttributeIdsToLoad">Optional parameter. List containing the ProfilingAttributeDefinition.AttributeDefinitionId (not the AttributeDefinitionItem.ID), of which the resulting search will query. The returned document objects will contain these important attributes. If this value is not specified, the returned document objects will adhere to a default profile of: ["name", "versions", "isUnified", "isPurged", "deleteByDate", "checkedOutBy"]. It is possible to additionally use the reserved words "currentUserIsCheckedOut" or "currentUserIsNotCheckedOut" as a profileAttributeId which will include a boolean attribute expressing if the current server had checked out a document. [Example:- ids: ["name", "currentUserIsCheckedOut", "versions", "35", "1125", "current-version-number"] will load 4 attributes.]</param>
        [ContentCacheMethod]
        public OperationResult<NdContentItemsListWithAttributes[]> GetUserHomePage(string documentTypeFilter,
            bool bypassCache, List<int> profileAttributeIdsToLoad = null)
        {
            // Each call gets a fresh builder from the factory, so query parameters from one
            // request never carry over to the next.
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(HomePageUriPart);

            // The select list is built in a fixed order: standard attributes, then any custom ids,
            // then CheckedOutBy. A null or empty profileAttributeIdsToLoad still gives the
            // standard attributes and CheckedOutBy.
            var selectAttributes = new SelectParameter()
                .AppendValue(SelectParameter.StandardAttributes)
                .AddCustomAttributes(profileAttributeIdsToLoad)
                .AppendValue(SelectParameter.CheckedOutBy);
            builder.AddQueryParameter(selectAttributes);

            // The home page is the only caller here that passes
            // FilterParameter.ContainerExtensions and true as the last flag. The recent-document
            // methods pass null and false. A null result means no filter, so the request goes out
            // without one.
            var customFilter = parameterHelper.GetExtensionsFilter(documentTypeFilter, FilterParameter.ContainerExtensions, false, true);
            if (customFilter != null)
                builder.AddQueryParameter(customFilter);

            // bypasscache is always added to the query, even when false, so the server always
            // receives the flag.
            builder.AddQueryParameter(new RequestParameter<bool>("bypasscache", bypassCache));

            var request = builder.Build<NdContentItemsListWithAttributes[]>();

            // The flag is true only when profileAttributeIdsToLoad is non-null and has at least
            // one id. Null and an empty list both give false. This overload passes no cancellation
            // token, unlike the recent-document methods.
            return executionHelper.ExecuteContainerContentRequest(request, profileAttributeIdsToLoad?.Any() == true, clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Returns up to 10 recent documents accessed by the current user sorted by LastAccessDate with newest document first.
        /// </summary>
        /// <returns>NdContentItemsListWithAttributes object with the list of NdContentItem.</returns>
        /// <param name="documentTypeFilter">
        /// A string of valid, semi-colon delimited file extensions preceded by a dot. Identifies which documents to be returned back in the search results. If this parameter is not passed, these extensions will be used instead (which correspond to documents that can be viewed online): .docx;.docm;.xlsx;.xlsm;.pptm;.pptx;.pdf;.txt. For example: /search/search?filter=.docx;.xlsx
        /// </param>
        /// <param name="profileAttributeIdsToLoad">Optional parameter. List containing the ProfilingAttributeDefinition.AttributeDefinitionId (not the AttributeDefinitionItem.ID), of which the resulting search will query. The returned document objects will contain these important attributes. If this value is not specified, the returned document objects will adhere to a default profile of: ["name", "versions", "isUnified", "isPurged", "deleteByDate", "checkedOutBy"]. It is possible to additionally use the reserved words "currentUserIsCheckedOut" or "currentUserIsNotCheckedOut" as a profileAttributeId which will include a boolean attribute expressing if the current server had checked out a document. [Example:- ids: ["name", "currentUserIsCheckedOut", "versions", "35", "1125", "current-version-number"] will load 4 attributes.]</param>
        /// <param name="bypassCache">Can be set to TRUE if the consumer needs to disable the cache for the ZentaNor resource request.</param>
        /// <param name="token">Cancellation token to interrupt operation.</param>
        public OperationResult<NdContentItemsListWithAttributes> GetUserRecentlyAccessedDocuments(
            string documentTypeFilter, List<int> profileAttributeIdsToLoad,
            bool bypassCache, CancellationToken token = default)
        {
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(RecentAccessedUriPart);

            var selectAttributes = new SelectParameter()
                .AppendValue(SelectParameter.StandardAttributes)
                .AddCustomAttributes(profileAttributeIdsToLoad)
                .AppendValue(SelectParameter.CheckedOutBy);
            builder.AddQueryParameter(selectAttributes);

            // Passes null and false where GetUserHomePage passes ContainerExtensions and true. The
            // same arguments are used by the opened, edited and added variants.
            var customFilter = parameterHelper.GetExtensionsFilter(documentTypeFilter, null, false, false);
            if (customFilter != null)
                builder.AddQueryParameter(customFilter);

            builder.AddQueryParameter(new RequestParameter<bool>("bypasscache", bypassCache));

            // Unlike the home page, which builds an array of lists, this returns a single
            // NdContentItemsListWithAttributes.
            var request = builder.Build<NdContentItemsListWithAttributes>();

            return
                executionHelper.ExecuteContainerContentRequest(request, profileAttributeIdsToLoad?.Any() == true, clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// Returns up to 10 documents recently opened by the current user sorted by LastAccessDate with newest document first.
        /// </summary>
        /// <param name="documentTypeFilter">
        /// A string of valid, semi-colon delimited file extensions preceded by a dot. Identifies which documents to be returned back in the search results. If this parameter is not passed, these extensions will be used instead (which correspond to documents that can be viewed online): .docx;.docm;.xlsx;.xlsm;.pptm;.pptx;.pdf;.txt. For example: /search/search?filter=.docx;.xlsx
        /// </param>
        /// <param name="profileAttributeIdsToLoad">Optional parameter. List containing the ProfilingAttributeDefinition.AttributeDefinitionId (not the AttributeDefinitionItem.ID), of which the resulting search will query. The returned document objects will contain these important attributes. If this value is not specified, the returned document objects will adhere to a default profile of: ["name", "versions", "isUnified", "isPurged", "deleteByDate", "checkedOutBy"]. It is possible to additionally use the reserved words "currentUserIsCheckedOut" or "currentUserIsNotCheckedOut" as a profileAttributeId which will include a boolean attribute expressing if the current server had checked out a document. [Example:- ids: ["name", "currentUserIsCheckedOut", "versions", "35", "1125", "current-version-number"] will load 4 attributes.]</param>
        /// <param name="bypassCache">Can be set to TRUE if the consumer needs to disable the cache for the ZentaNor resource request.</param>
        /// <param name="token">Cancellation token to interrupt operation.</param>
        /// <returns>NdContentItemsListWithAttributes object with the list of NdContentItem.</returns>
        public OperationResult<NdContentItemsListWithAttributes> GetUserRecentlyOpenedDocuments(
            string documentTypeFilter, List<int> profileAttributeIdsToLoad,
            bool bypassCache, CancellationToken token = default)
        {
            // Same steps as GetUserRecentlyAccessedDocuments. Only the "recentlyOpenedDocs"
            // segment differs.
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(RecentlyOpenedUriPart);

            var selectAttributes = new SelectParameter()
                .AppendValue(SelectParameter.StandardAttributes)
                .AddCustomAttributes(profileAttributeIdsToLoad)
                .AppendValue(SelectParameter.CheckedOutBy);
            builder.AddQueryParameter(selectAttributes);

            var customFilter = parameterHelper.GetExtensionsFilter(documentTypeFilter, null, false, false);
            if (customFilter != null)
                builder.AddQueryParameter(customFilter);

            builder.AddQueryParameter(new RequestParameter<bool>("bypasscache", bypassCache));

            var request = builder.Build<NdContentItemsListWithAttributes>();

            return
                executionHelper.ExecuteContainerContentRequest(request, profileAttributeIdsToLoad?.Any() == true, clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// Returns up to 10 documents recently edited by the current user sorted by LastEditDate with newest document first.
        /// </summary>
        /// <param name="documentTypeFilter">
        /// A string of valid, semi-colon delimited file extensions preceded by a dot. Identifies which documents to be returned back in the search results. If this parameter is not passed, these extensions will be used instead (which correspond to documents that can be viewed online): .docx;.docm;.xlsx;.xlsm;.pptm;.pptx;.pdf;.txt. For example: /search/search?filter=.docx;.xlsx
        /// </param>
        /// <param name="profileAttributeIdsToLoad">Optional parameter. List containing the ProfilingAttributeDefinition.AttributeDefinitionId (not the AttributeDefinitionItem.ID), of which the resulting search will query. The returned document objects will contain these important attributes. If this value is not specified, the returned document objects will adhere to a default profile of: ["name", "versions", "isUnified", "isPurged", "deleteByDate", "checkedOutBy"]. It is possible to additionally use the reserved words "currentUserIsCheckedOut" or "currentUserIsNotCheckedOut" as a profileAttributeId which will include a boolean attribute expressing if the current server had checked out a document. [Example:- ids: ["name", "currentUserIsCheckedOut", "versions", "35", "1125", "current-version-number"] will load 4 attributes.]</param>
        /// <param name="bypassCache">Can be set to TRUE if the consumer needs to disable the cache for the ZentaNor resource request.</param>
        /// <param name="token">Cancellation token to interrupt operation.</param>
        /// <returns>NdContentItemsListWithAttributes object with the list of NdContentItem.</returns>
        public OperationResult<NdContentItemsListWithAttributes> GetUserRecentlyEditedDocuments(
            string documentTypeFilter,  List<int> profileAttributeIdsToLoad,
            bool bypassCache, CancellationToken token = default)
        {
            // Same steps as GetUserRecentlyAccessedDocuments. Only the "recentlyEditedDocs"
            // segment differs.
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(RecentlyEditedUriPart);

            var selectAttributes = new SelectParameter()
                .AppendValue(SelectParameter.StandardAttributes)
                .AddCustomAttributes(profileAttributeIdsToLoad)
                .AppendValue(SelectParameter.CheckedOutBy);
            builder.AddQueryParameter(selectAttributes);

            var customFilter = parameterHelper.GetExtensionsFilter(documentTypeFilter, null, false, false);
            if (customFilter != null)
                builder.AddQueryParameter(customFilter);

            builder.AddQueryParameter(new RequestParameter<bool>("bypasscache", bypassCache));

            var request = builder.Build<NdContentItemsListWithAttributes>();

            return
                executionHelper.ExecuteContainerContentRequest(request, profileAttributeIdsToLoad?.Any() == true, clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// Returns up to 10 documents recently added by the current user sorted by LastAccessDate with newest document first.
        /// </summary>
        /// <param name="documentTypeFilter">
        /// A string of valid, semi-colon delimited file extensions preceded by a dot. Identifies which documents to be returned back in the search results. If this parameter is not passed, these extensions will be used instead (which correspond to documents that can be viewed online): .docx;.docm;.xlsx;.xlsm;.pptm;.pptx;.pdf;.txt. For example: /search/search?filter=.docx;.xlsx
        /// </param>
        /// <param name="profileAttributeIdsToLoad">Optional parameter. List containing the ProfilingAttributeDefinition.AttributeDefinitionId (not the AttributeDefinitionItem.ID), of which the resulting search will query. The returned document objects will contain these important attributes. If this value is not specified, the returned document objects will adhere to a default profile of: ["name", "versions", "isUnified", "isPurged", "deleteByDate", "checkedOutBy"]. It is possible to additionally use the reserved words "currentUserIsCheckedOut" or "currentUserIsNotCheckedOut" as a profileAttributeId which will include a boolean attribute expressing if the current server had checked out a document. [Example:- ids: ["name", "currentUserIsCheckedOut", "versions", "35", "1125", "current-version-number"] will load 4 attributes.]</param>
        /// <param name="bypassCache">Can be set to TRUE if the consumer needs to disable the cache for the ZentaNor resource request.</param>
        /// <param name="token">Cancellation token to interrupt operation.</param>
        public OperationResult<NdContentItemsListWithAttributes> GetUserRecentlyAddedDocuments(
            string documentTypeFilter,  List<int> profileAttributeIdsToLoad,
            bool bypassCache, CancellationToken token = default)
        {
            // Same steps as GetUserRecentlyAccessedDocuments. Only the "recentlyAddedDocs" segment
            // differs.
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(RecentlyAddedUriPart);

            var selectAttributes = new SelectParameter()
                .AppendValue(SelectParameter.StandardAttributes)
                .AddCustomAttributes(profileAttributeIdsToLoad)
                .AppendValue(SelectParameter.CheckedOutBy);
            builder.AddQueryParameter(selectAttributes);

            var customFilter = parameterHelper.GetExtensionsFilter(documentTypeFilter, null, false, false);
            if (customFilter != null)
                builder.AddQueryParameter(customFilter);

            builder.AddQueryParameter(new RequestParameter<bool>("bypasscache", bypassCache));

            var request = builder.Build<NdContentItemsListWithAttributes>();

            return
                executionHelper.ExecuteContainerContentRequest(request, profileAttributeIdsToLoad?.Any() == true, clientProvider.GetDefaultClient(), token);
        }

        public OperationResult<string[]> GetUserGroups(CancellationToken token = default)
        {
             // Takes no parameters besides the token. The path is just the base part plus
             // "groups", with no select or filter query.
             var request = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(GroupsUriPart)
                .Build<string[]>();

            return request.Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// Returns a list of up to 10 recent cabinets containing the user's 10 most recently edited workspaces sorted by LastEditDate with newest first.
        /// </summary>
        /// <param name="cabinetId">The cabinet where the consumer wants to retrieve recently opened workspaces.</param>
        /// <param name="token">Cancellation token to interrupt operation.</param>
        public OperationResult<NdList> GetUserRecentWorkspaces(string cabinetId, CancellationToken token = default)
        {
            // cabinetId must pass the guard before any request is built. Every request from this
            // method is scoped to exactly one cabinet.
            NotNullOrEmpty(() => cabinetId, cabinetId);

            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(RecentWorkspacesUriPart)
                .AddQueryParameter(new SelectParameter().AppendValue(SelectParameter.StandardAttributes));
            // The OR expression gets a one-element array, so the filter matches the single cabinet
            // given.
            var filter = new FilterParameter().AppendOrExpression(FilterParameter.CabinetExpression, new []{cabinetId});
            builder.AddQueryParameter(filter);

            return builder.Build<NdList>().Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// Returns a list of up to 10 favorite cabinets containing the user's 10 most recently edited workspaces sorted by LastEditDate with newest first.
        /// </summary>
        /// <param name="cabinetId">The cabinet where the consumer want to retrieve favorite workspaces.</param>
        /// <param name="token">Cancellation token to interrupt operation.</param>
        public OperationResult<NdList> GetUserFavoriteWorkspaces(string cabinetId, CancellationToken token = default)
        {
            // Same guard and single-cabinet filter as GetUserRecentWorkspaces. Only the "wsFav"
            // segment differs.
            NotNullOrEmpty(() => cabinetId, cabinetId);
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(FavoriteWorkspacesUriPart)
                .AddQueryParameter(new SelectParameter().AppendValue(SelectParameter.StandardAttributes));
            var filter = new FilterParameter().AppendOrExpression(FilterParameter.CabinetExpression, new []{cabinetId});
            builder.AddQueryParameter(filter);

            return builder.Build<NdList>().Execute(clientProvider.GetDefaultClient(), token);
        }

        /// <summary>
        /// If omitted, gets user info for the current user. Returns User information including locale/region, and user's profile key.
        /// </summary>
        /// <param name="userId">User's profile Id.</param>
        [SettingsCacheMethod]
        public OperationResult<NdUserInfo> GetUserInfo(string userId)
        {
            // The HTTP method is set before the optional userId segment is decided, so both paths
            // share one builder.
            var builder = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get);

            // A null, empty or whitespace-only userId adds no segment, so the request goes to the
            // "info" part alone, which the summary describes as the current user. Any other value
            // goes in front of "info", e.g. "u42" gives User/u42/info. Keep this check before the
            // "info" part is added, because segments follow call order.
            if(!IsNullOrWhiteSpace(userId))
                builder.AddUriPart(userId);

            var request = builder
                .AddUriPart(InfoUriPart)
                .Build<NdUserInfo>();

            // No cancellation token is taken or passed here, so the call cannot be interrupted by
            // the caller.
            return request.Execute(clientProvider.GetDefaultClient());
        }

        /// <summary>
        /// Registers a location as a recent location for the user.
        /// </summary>
        /// <param name="userId">User's profile Id.</param>
        /// <param name="recentLocationId">A multi-character string containing the ID of the consumer's recent location. Do not use angle brackets (greater than or less than signs) or trailing spaces.</param>
        public OperationResult RegisterRecentLocation(string userId, string recentLocationId)
        {
            // Here userId is required. This differs from GetUserInfo, where an empty or whitespace
            // value falls back to the "info" part alone.
            NotNullOrEmpty(() => userId, userId);
            NotNullOrEmpty(() => recentLocationId, recentLocationId);

            var request = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Put)
                .AddUriPart(userId)
                .AddUriPart(RecentLocationsUriPart)
                .AddBodyParameter(new RequestParameter<string>(Empty, recentLocationId))
                .Build<object>();

            // The request is built as object, and its result is wrapped in the non-generic
            // OperationResult this method returns.
            return new OperationResult(request.Execute(clientProvider.GetDefaultClient()));
        }

        /// <summary>
        /// Lists all cabinets available to the user, with workspace totals for each cabinet.
        /// </summary>
        public OperationResult<NdCabinetInfo[]> GetUserCabinets()
        {
            // Takes no cancellation token and adds no query parameters. The path is the base part
            // plus "cabinets".
            var request = requestBuilderFactory.Get()
                .SetInitialData(this)
                .SetMethod(HttpMethod.Get)
                .AddUriPart(CabinetsUriPart)
                .Build<NdCabinetInfo[]>();

            return request.Execute(clientProvider.GetDefaultClient());
        }
    }
}

/*
 * Sends search requests for a cabinet: paged document searches, a fixed query for collaboration
 * spaces, a POST that looks for duplicates of an email, and sync queries keyed by a server
 * modification value. Every method takes a new builder from the factory, seeds it with this
 * controller's metadata and puts the cabinet id into the path. Content searches run through the
 * execution helper, which is told whether custom profile attributes were requested. The other
 * requests run directly on the default client from the provider.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using ZentaNor.Decorators.Contract.Attributes;
using ZentaNor.Rest.Contracts.Controllers.V1;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.netfx.System;
using ZentaNor.Rest.Infrastructure.RequestParameters;
using ZentaNor.Rest.V1.Controllers.Helpers;
using ZentaNor.Rest.V1.Parameters;
using ZentaNor.Rest.V1.Parameters.Helpers;

namespace ZentaNor.Rest.V1.Controllers
{
	/// <summary>
	/// Implements ZentaNor Rest Api SearchController.
	/// </summary>
	public class Search : ISearch, IControllerMetadata
	{
		private readonly IRequestBuilderFactory _requestBuilderFactory;
		private readonly IClientProvider _clientProvider;
		private readonly IParameterHelper _parameterHelper;
		private readonly IExecutionHelper _executionHelper;
		
		public Search(IRequestBuilderFactory requestBuilderFactory, IClientProvider clientProvider, IParameterHelper parameterHelper, IExecutionHelper executionHelper)
		{
			_requestBuilderFactory = requestBuilderFactory;
			_clientProvider = clientProvider;
			_parameterHelper = parameterHelper;
			_executionHelper = executionHelper;
		}

		/// <inheritdoc />
		public ApiVersion ApiVersion => ApiVersion.V1;

		/// <inheritdoc />
		public string BaseUrlPart => "Search";

		/// <inheritdoc />
		public OperationResult<NdContentItemsListWithAttributes> SearchDocuments(
			string cabinetId, string searchCriteria, string skipToken, bool foldersOnly, string documentTypeFilter, NdSearchOrderBy? orderBy, 
			ListSortDirection? orderByDirection, List<int> profileAttributeIdsToLoad, bool includeContainers = true, CancellationToken token = default)
		{
			Guard.NotNullOrEmpty(() => cabinetId, cabinetId);
			Guard.NotNullOrEmpty(() => searchCriteria, searchCriteria);

			var requestBuilder = _requestBuilderFactory.Get();
			// The search text goes in the q query parameter. The page size is 500 for folder-only
			// searches and 20 otherwise.
			requestBuilder.SetInitialData(this).SetMethod(HttpMethod.Get).AddUriPart(cabinetId)
				.AddQueryParameter(new RequestParameter<string>("q", searchCriteria))
				.AddQueryParameter(new TopParameter(foldersOnly ? 500 : 20));

			var selectParameter = new SelectParameter().AppendValue(SelectParameter.StandardAttributes).AddCustomAttributes(profileAttributeIdsToLoad);
			// CheckedOutBy is selected only when documents may be returned.
			if(!foldersOnly)
				selectParameter.AppendValue(SelectParameter.CheckedOutBy);
			requestBuilder.AddQueryParameter(selectParameter);
			
			if (!string.IsNullOrEmpty(skipToken))
				requestBuilder.AddQueryParameter(new SkipTokenParameter(skipToken));
			// The sort direction is used only together with a sort field; a direction given
			// without orderBy is dropped.
			if(orderBy.HasValue)
				requestBuilder.AddQueryParameter(new OrderByParameter().SetValue(orderBy.Value, orderByDirection));

			// Unlike the saved-search listing, this passes the general container extensions and
			// lets the caller decide whether containers are included.
			var extensionsFilterParameter =
				_parameterHelper.GetExtensionsFilter(documentTypeFilter, FilterParameter.ContainerExtensions, foldersOnly, includeContainers);
			if (extensionsFilterParameter != null)
				requestBuilder.AddQueryParameter(extensionsFilterParameter);
			
			var getCabinetContentRequest = requestBuilder.Build<NdContentItemsListWithAttributes>();
			return _executionHelper.ExecuteContainerContentRequest(getCabinetContentRequest, profileAttributeIdsToLoad != null && profileAttributeIdsToLoad.Any(), _clientProvider.GetDefaultClient(), token);
		}

		/// <inheritdoc />
		public OperationResult<NdContentItemsListWithAttributes> SearchCabinetCollaborationSpaces(string cabinetId)
		{
			Guard.NotNullOrEmpty(() => cabinetId, cabinetId);

			var requestBuilder = _requestBuilderFactory.Get();
			// The query text is fixed, and no skip token or custom attributes are sent. A single
			// request with top 500 and ordering by id goes out, and the helper gets false and no
			// cancellation token.
			var cabSearchQuery = "=11(ndcs)";
			requestBuilder.SetInitialData(this).SetMethod(HttpMethod.Get).AddUriPart(cabinetId)
				.AddQueryParameter(new RequestParameter<string>("q", cabSearchQuery, true))
				.AddQueryParameter(new SelectParameter().AppendValue(SelectParameter.StandardAttributes))
				.AddQueryParameter(new OrderByParameter().SetValue(NdSearchOrderBy.Id))
				.AddQueryParameter(new TopParameter(500));
			var getCabinetContentRequest = requestBuilder.Build<NdContentItemsListWithAttributes>();
			return _executionHelper.ExecuteContainerContentRequest(getCabinetContentRequest, false, _clientProvider.GetDefaultClient());
		}

		/// <inheritdoc />
		[ContentCacheMethod]
		public OperationResult<NdEmailDuplicationList> SearchDuplicatedEmail(string cabinetId, string directoryId, string emailDate,
			string emailTo, string emailFrom, string emailSubject, string emailId, IEnumerable<DuplicateSearchAttribute> profileData,
			CancellationToken token = default)
		{
			Guard.NotNullOrEmpty(() => cabinetId, cabinetId);
			Guard.NotNullOrEmpty(() => directoryId, directoryId);

			var requestBuilder = _requestBuilderFactory.Get();

			// Subject, recipient and sender are always sent as body fields, even when they are
			// null or empty.
			requestBuilder.SetInitialData(this).SetMethod(HttpMethod.Post)
				.AddUriPart(cabinetId)
				.AddBodyParameter(new RequestParameter<string>("emailSubject", emailSubject))
				.AddBodyParameter(new RequestParameter<string>("emailTo", emailTo))
				.AddBodyParameter(new RequestParameter<string>("emailFrom", emailFrom));

			// Each duplicate-search attribute becomes its own attribute body parameter.
			if (profileData != null)
			{
				requestBuilder.AddBodyParameter(profileData.Select(attribute => new AttributeParameter().SetValue(attribute)));
			}

			// The destination is sent only when the directory differs from the cabinet.
			// string.Equals is ordinal, so ids that differ only in case count as different.
			if (!cabinetId.Equals(directoryId))
				requestBuilder.AddBodyParameter(new DestinationParameter(directoryId, true));
			// The date and the message id are sent only when they hold non-whitespace text.
			if (!string.IsNullOrWhiteSpace(emailDate))
				requestBuilder.AddBodyParameter(new RequestParameter<string>("emailDate", emailDate, true));
			if (!string.IsNullOrWhiteSpace(emailId))
				requestBuilder.AddBodyParameter(new RequestParameter<string>("emailId", emailId));

			return requestBuilder.Build<NdEmailDuplicationList>().Execute(_clientProvider.GetDefaultClient(), token);
		}

		/// <inheritdoc />
		public OperationResult<NdDocSyncItemsList> SyncSearch(string cabinetId, long serverMod, bool selectStandardAttributes = false, bool selectDeleted = false, string[] selectAttributes = null, CancellationToken token = default)
		{
			var requestBuilder = _requestBuilderFactory.Get();
			requestBuilder.SetInitialData(this).SetMethod(HttpMethod.Get)
				.AddUriPart(cabinetId)
				.AddQueryParameter(new RequestParameter<long>("servermod", serverMod));

			// The select value is built in this order: standard attributes, then deleted, then
			// each name in selectAttributes.
			var selectParameter = new SelectParameter();
			if (selectStandardAttributes)
				selectParameter.AppendValue(SelectParameter.StandardAttributes);
			if (selectDeleted)
				selectParameter.AppendValue(SelectParameter.Deleted);
			if (selectAttributes != null)
			{
				// Aggregate is used for its side effect: each AppendValue result is fed into the
				// next call as the accumulator.
				selectAttributes.Aggregate(selectParameter,
					(parameter, attribute) => parameter.AppendValue(attribute));
			}

			// The select parameter is sent only when its Value is non-empty; otherwise the request
			// carries servermod alone.
			if (!string.IsNullOrEmpty(selectParameter.Value))
				requestBuilder.AddQueryParameter(selectParameter);

			var getCabinetContentRequest = requestBuilder.Build<NdDocSyncItemsList>();
			return getCabinetContentRequest.Execute(_clientProvider.GetDefaultClient(), token);
		}

		/// <inheritdoc />
		public OperationResult<NdDocSyncItemsList> SyncSearchPurged(string cabinetId, long serverMod, CancellationToken token = default)
		{
			var requestBuilder = _requestBuilderFactory.Get();
			// Same request shape as SyncSearch, but with purged set to true and no select
			// parameter.
			requestBuilder.SetInitialData(this).SetMethod(HttpMethod.Get)
				.AddUriPart(cabinetId)
				.AddQueryParameter(new RequestParameter<long>("servermod", serverMod))
				.AddQueryParameter(new RequestParameter<bool>("purged", true));
			var getCabinetContentRequest = requestBuilder.Build<NdDocSyncItemsList>();
			return getCabinetContentRequest.Execute(_clientProvider.GetDefaultClient(), token);
		}
	}
}

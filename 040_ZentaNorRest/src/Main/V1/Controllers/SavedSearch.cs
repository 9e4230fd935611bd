/*
 * Reads the content and the info of a saved search by its id, each through a new builder from the
 * factory seeded with this controller's metadata. A content request adds the page size, the
 * selected attributes, an optional skip token and an extensions filter from the parameter helper.
 * It is then run by the execution helper. The info request is executed directly on the default
 * client with the caller's token.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using ZentaNor.Rest.Contracts.Controllers.V1;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.netfx.System;
using ZentaNor.Rest.V1.Controllers.Helpers;
using ZentaNor.Rest.V1.Parameters;
using ZentaNor.Rest.V1.Parameters.Helpers;

namespace ZentaNor.Rest.V1.Controllers
{
	/// <summary>
	/// Methods for managing <see cref="NdRepositoryType.SavedSearch"/> repository and its child containers and content
	/// </summary>
	public class SavedSearch : ISavedSearch, IControllerMetadata
	{
		private const string InfoUriPart = "info";

		private readonly IRequestBuilderFactory _requestBuilderFactory;
		private readonly IClientProvider _clientProvider;
		private readonly IParameterHelper _parameterHelper;
		private readonly IExecutionHelper _executionHelper;

		/// <summary>
		/// C-tor
		/// </summary>
		public SavedSearch(IRequestBuilderFactory requestBuilderFactory, IClientProvider clientProvider, IParameterHelper parameterHelper, IExecutionHelper executionHelper)
		{
			_requestBuilderFactory = requestBuilderFactory;
			_clientProvider = clientProvider;
			_parameterHelper = parameterHelper;
			_executionHelper = executionHelper;
		}

		/// <inheritdoc />
		public ApiVersion ApiVersion => ApiVersion.V1;

		/// <inheritdoc />
		public string BaseUrlPart => "SavedSearch";

		/// <inheritdoc />
		public OperationResult<NdContentItemsListWithAttributes> GetSavedSearchContent(
			string searchId, bool foldersOnly, string documentTypeFilter, string skipToken, List<int> profileAttributeIdsToLoad, CancellationToken token = default)
		{
			Guard.NotNullOrEmpty(() => searchId, searchId);

			var requestBuilder = _requestBuilderFactory.Get();
			// Folder-only listings ask for 500 items per page, and other listings ask for 20.
			requestBuilder.SetInitialData(this).SetMethod(HttpMethod.Get).AddUriPart(searchId)
				.AddQueryParameter(new TopParameter(foldersOnly ? 500 : 20));

			// Standard attributes plus the requested profile attribute ids are always selected.
			// CheckedOutBy is added only when documents can appear, that is, when foldersOnly is
			// false.
			var selectParameter = new SelectParameter().AppendValue(SelectParameter.StandardAttributes).AddCustomAttributes(profileAttributeIdsToLoad);
			if(!foldersOnly)
				selectParameter.AppendValue(SelectParameter.CheckedOutBy);
			requestBuilder.AddQueryParameter(selectParameter);

			// The skip token is forwarded only when it is non-empty, so a null or empty token
			// requests the first page.
			if (!string.IsNullOrEmpty(skipToken))
				requestBuilder.AddQueryParameter(new SkipTokenParameter(skipToken));

			// The helper receives the saved-search container extensions and always true for
			// including containers; a null result means no filter is sent.
			var extensionsFilterParameter = _parameterHelper.GetExtensionsFilter(documentTypeFilter, FilterParameter.SavedSearchContainerExtensions, foldersOnly, true);
			if (extensionsFilterParameter != null)
				requestBuilder.AddQueryParameter(extensionsFilterParameter);

			var getCabinetContentRequest = requestBuilder.Build<NdContentItemsListWithAttributes>();
			// The second argument is true only when at least one profile attribute id was
			// requested; for example, null or an empty list gives false.
			return _executionHelper.ExecuteContainerContentRequest(getCabinetContentRequest, profileAttributeIdsToLoad != null && profileAttributeIdsToLoad.Any(), _clientProvider.GetDefaultClient(), token);
		}

		/// <inheritdoc />
		public OperationResult<NdDocumentInformation> GetSavedSearchInfo(string id, CancellationToken token = default)
		{
			Guard.NotNullOrEmpty(() => id, id);

			// The id is followed by the info segment, giving a GET on that saved search's info
			// resource.
			return _requestBuilderFactory.Get().SetInitialData(this)
				.SetMethod(HttpMethod.Get)
				.AddUriPart(id)
				.AddUriPart(InfoUriPart)
				.Build<NdDocumentInformation>()
				.Execute(_clientProvider.GetDefaultClient(), token);
		}
	}
}

/*
 * Builds and runs GET requests for one cabinet's info, users and groups. Each request starts from
 * a new builder from the factory, is seeded with this controller's metadata, and gets the cabinet
 * id followed by a fixed segment. The group lookup also adds a filter and paging parameters.
 * Depending on the paging mode, it reads the reply either as a group list or as a string array
 * wrapped into one.
 */
using System.Net.Http;
using System.Threading;
using ZentaNor.Rest.Contracts.Controllers.V1;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.netfx.System;
using ZentaNor.Rest.Infrastructure.RequestParameters;
using ZentaNor.Rest.V1.Parameters;
using NdRepositoryUserInfo = ZentaNor.Rest.Client.DTO.NdRepositoryUserInfo;

namespace ZentaNor.Rest.V1.Controllers
{
	/// <summary>
	/// Methods for discovering ZentaNor cabinets and related resources (info, users and groups).
	/// Each ZentaNor cabinet is unique and can be accessed by ID.
	/// </summary>
	public class Repository : IRepository, IControllerMetadata
	{
		/// <summary>
		/// Trailing path segments. Each method adds the cabinet id first, so the order of the
		/// AddUriPart calls fixes the path shape.
		/// </summary>
		private const string InfoUriPart = "info";
		private const string UsersUriPart = "users";
		private const string GroupsUriPart = "groups";

		private readonly IRequestBuilderFactory _requestBuilderFactory;
		private readonly IClientProvider _clientProvider;

		public Repository(IRequestBuilderFactory requestBuilderFactory, IClientProvider clientProvider)
		{
			_requestBuilderFactory = requestBuilderFactory;
			_clientProvider = clientProvider;
		}

		/// <inheritdoc />
		public ApiVersion ApiVersion => ApiVersion.V1;

		/// <inheritdoc />
		public string BaseUrlPart => "repository";

		/// <inheritdoc />
		public OperationResult<NdRepositoryInfo> GetRepositoryInfo(string repositoryId, CancellationToken token = default)
		{
			Guard.NotNullOrEmpty(() => repositoryId, repositoryId);

			return _requestBuilderFactory.Get().SetInitialData(this)
				.SetMethod(HttpMethod.Get)
				.AddUriPart(repositoryId)
				.AddUriPart(InfoUriPart)
				.Build<NdRepositoryInfo>()
				.Execute(_clientProvider.GetDefaultClient(), token);
		}

		/// <inheritdoc />
		public OperationResult<NdRepositoryUserInfo[]> GetRepositoryUsers(string repositoryId,
			CancellationToken token = default)
		{
			Guard.NotNullOrEmpty(() => repositoryId, repositoryId);

			return _requestBuilderFactory.Get().SetInitialData(this)
				.SetMethod(HttpMethod.Get)
				.AddUriPart(repositoryId)
				.AddUriPart(UsersUriPart)
				.Build<NdRepositoryUserInfo[]>()
				.Execute(_clientProvider.GetDefaultClient(), token);
		}

		/// <inheritdoc />
		public OperationResult<NdRepositoryGroupList> GetRepositoryGroups(string repositoryId, string startsWithName = null, bool? includeUnlisted = null,
			int? top = null, bool? paging = null, string skipToken = null, bool returnInfo = false, CancellationToken token = default)
		{
			Guard.NotNullOrEmpty(() => repositoryId, repositoryId);

			var requestBuilder = _requestBuilderFactory
				.Get()
				.SetInitialData(this)
				.SetMethod(HttpMethod.Get)
				.AddUriPart(repositoryId)
				.AddUriPart(GroupsUriPart);

			var filterParameter = new FilterParameter();
			if (!string.IsNullOrWhiteSpace(startsWithName))
				filterParameter.AppendAndExpression(FilterParameter.StartsWithExpression, "name", startsWithName);
			// The flag is written by string interpolation, so true becomes "True" and false
			// becomes "False" in the expression.
			if (includeUnlisted.HasValue)
				filterParameter.AppendAndExpression(FilterParameter.IncludeUnlistedExpression, $"{includeUnlisted.Value}");
			// The requested page size is clamped to 1..10000: a top of 0 or -5 becomes 1, 50000
			// becomes 10000, and 250 stays 250.
			if (top.HasValue)
				requestBuilder.AddQueryParameter(new TopParameter(System.Math.Min(10000, System.Math.Max(1, top.Value))));

			var useSkipTokenPaging = false;
			if(!string.IsNullOrEmpty(skipToken))
			{
				// A non-empty skip token switches the reply into paging mode unless an explicit
				// paging value below overrides it.
				useSkipTokenPaging = true; // SkipToken param always implies paging mode to use 
				requestBuilder.AddQueryParameter(new SkipTokenParameter(skipToken));
			}
			// This is checked after the skip token, so an explicit paging value wins: skipToken
			// "abc" with paging false still sends the token, but the reply is read as a plain
			// group list.
			if (paging.HasValue)
			{
				useSkipTokenPaging = paging.Value;
				requestBuilder.AddQueryParameter(new RequestParameter<bool>("paging", paging.Value));
			}
			// returnInfo is sent only when it is true; false adds nothing to the query.
			if(returnInfo)
			{
				requestBuilder.AddQueryParameter(new RequestParameter<bool>("returnInfo", returnInfo));
			}
			// The filter is added even when no expression was appended to it.
			requestBuilder.AddQueryParameter(filterParameter);

			var request = requestBuilder.Build<NdRepositoryGroupList>();

			// In paging mode the body is read as a string array and placed into Items of a new
			// group list; otherwise it is read directly as a group list.
			return !useSkipTokenPaging 
				? request.Execute(_clientProvider.GetDefaultClient(), token) 
				: request.Execute<string[]>(_clientProvider.GetDefaultClient(), (groups, cancellationToken) => new NdRepositoryGroupList { Items = groups }, token);
		}
	}
}

/*
 * Builds and sends V1 REST requests for filter resources: listing a filter's content, reading its
 * permissions and info, and filing a document into it. Each method takes a new builder from the
 * factory and passes this controller to SetInitialData, which gives the builder its ApiVersion
 * (V1) and BaseUrlPart ("Filter"). It then appends URI parts and parameters, builds a typed
 * request and runs it on the default client. Content listing goes through the execution helper
 * rather than running the request directly. Every method checks the id argument with Guard before
 * any request is built.
 */
namespace ZentaNor.Rest.V1.Controllers
{
  using System.Collections.Generic;
  using System.Linq;
  using System.Net.Http;
  using System.Threading;
  using Contracts.Controllers.V1;
  using Contracts.Enums;
  using Contracts.Models;
  using Contracts.Models.V1;
  using Infrastructure.Interfaces;
  using Parameters;
  using Parameters.Helpers;
  using Infrastructure.netfx.System;

  public class Filter : IFilter, IControllerMetadata
  {
    private const string AclUriPart = "acl";

    private const string InfoUriPart = "info";

    private readonly IRequestBuilderFactory requestBuilderFactory;

    private readonly IClientProvider clientProvider;

    private readonly IParameterHelper parameterHelper;

    private readonly Helpers.IExecutionHelper executionHelper;

    public Filter(
      IRequestBuilderFactory requestBuilderFactory,
      IClientProvider clientProvider,
      IParameterHelper parameterHelper,
      Helpers.IExecutionHelper executionHelper)
    {
      this.requestBuilderFactory = requestBuilderFactory;
      this.clientProvider = clientProvider;
      this.parameterHelper = parameterHelper;
      this.executionHelper = executionHelper;
    }

     public ApiVersion ApiVersion => ApiVersion.V1;

     public string BaseUrlPart => "Filter";

     /// <summary>
     /// Lists one page of a filter's items at GET {filterId}, with standard attributes plus any
     /// requested profile attributes. The helper is told whether custom attributes were requested:
     /// true only for a non-null list with at least one element, so both null and an empty list
     /// give false.
     /// </summary>
     public OperationResult<NdContentItemsListWithAttributes> GetFilterContent(
      string filterId,
      bool foldersOnly,
      string documentTypeFilter,
      string skipToken,
      List<int> profileAttributeIdsToLoad,
      CancellationToken token = default(CancellationToken),
      bool allResults = false)
    {
      Guard.NotNullOrEmpty(() => filterId, filterId);
      var builder = this.requestBuilderFactory.Get();
      builder.SetInitialData(this).SetMethod(HttpMethod.Get).AddUriPart(filterId);
      var selectParameter = new SelectParameter()
        .AppendValue(SelectParameter.StandardAttributes)
        .AddCustomAttributes(profileAttributeIdsToLoad);
      // A paged call (allResults false) adds $top=20 and also selects CheckedOutBy. With
      // allResults true, neither the limit nor CheckedOutBy is added.
      if (!allResults)
      {
        selectParameter.AppendValue(SelectParameter.CheckedOutBy);
        builder.AddQueryParameter(new TopParameter(20));
      }

      builder.AddQueryParameter(selectParameter);
      // A null or empty token means the first page, so no skip token parameter is sent.
      if (!string.IsNullOrEmpty(skipToken))
      {
        builder.AddQueryParameter(new SkipTokenParameter(skipToken));
      }

      // Passes no container extensions and false for the last flag, unlike the folder listing,
      // which passes ContainerExtensions and true. The helper may return null, in which case no
      // filter is sent.
      var filterParameter = this.parameterHelper.GetExtensionsFilter(documentTypeFilter, null, foldersOnly, false);
      if (filterParameter != null)
      {
        builder.AddQueryParameter(filterParameter);
      }

      var request = builder.Build<NdContentItemsListWithAttributes>();
      return this.executionHelper.ExecuteContainerContentRequest(
        request,
        profileAttributeIdsToLoad?.Any() ?? false,
        clientProvider.GetDefaultClient(),
        token);
    }

     /// <summary>
     /// Reads the filter's access list at GET {id}/acl.
     /// </summary>
     public OperationResult<NdDocumentPermission[]> GetFilterPermissions(string id, CancellationToken token = default(CancellationToken))
    {
      Guard.NotNullOrEmpty(() => id, id);
      var request = this.requestBuilderFactory.Get()
        .SetInitialData(this)
        .SetMethod(HttpMethod.Get)
        .AddUriPart(id)
        .AddUriPart(Filter.AclUriPart)
        .Build<NdDocumentPermission[]>();
      return request.Execute(this.clientProvider.GetDefaultClient(), token);
    }

     /// <summary>
     /// Reads filter info at GET {id}/info. The long-name parameter is always sent, including when
     /// it is false.
     /// </summary>
     public OperationResult<NdDocumentInformation> GetFilterInfo(string id, CancellationToken token = default(CancellationToken), bool useLongName = false)
    {
      Guard.NotNullOrEmpty(() => id, id);
      var request = this.requestBuilderFactory.Get()
        .SetInitialData(this)
        .SetMethod(HttpMethod.Get)
        .AddUriPart(id)
        .AddUriPart(Filter.InfoUriPart)
        .AddQueryParameter(new UseLongNameParameter(useLongName))
        .Build<NdDocumentInformation>();
      return request.Execute(this.clientProvider.GetDefaultClient(), token);
    }

     /// <summary>
     /// Files a document into the filter with a POST to {filterId}. The body comes from the
     /// parameter helper, and only filterId is checked here. The dynamic response is wrapped in a
     /// non-generic OperationResult.
     /// </summary>
     public OperationResult FileDocumentToFilter(string filterId, string documentId, CancellationToken token = default(CancellationToken))
    {
      Guard.NotNullOrEmpty(() => filterId, filterId);
      var request = this.requestBuilderFactory.Get()
        .SetInitialData(this)
        .SetMethod(HttpMethod.Post)
        .AddUriPart(filterId)
        .AddBodyParameter(this.parameterHelper.GetFileDocumentParameters(documentId))
        .Build<dynamic>();
      return new OperationResult(request.Execute(this.clientProvider.GetDefaultClient(), token));
    }
  }
}

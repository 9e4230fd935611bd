/*
 * Builds and sends V1 REST requests for folders under the "Folder" base part: listing content,
 * reading info, permissions and ancestry, filing documents, creating, renaming, setting the
 * profile and deleting. Each method takes a new builder, seeds it with this controller's metadata,
 * and adds URI parts and query or body parameters. Reads use GET, creating and filing use POST,
 * rename and profile updates use PUT on {id}/info, and removal uses DELETE. Create and delete each
 * have a second overload that targets a replica. The content listing goes through the execution
 * helper, and every other call runs directly on the default client.
 */
namespace ZentaNor.Rest.V1.Controllers
{
  using System.Collections.Generic;
  using System.Linq;
  using System.Net.Http;
  using System.Threading;
  using Contracts.Controllers.V1;
  using Contracts.Enums;
  using Contracts.Enums.V1;
  using Infrastructure.Interfaces;
  using Contracts.Models;
  using Contracts.Models.V1;
  using Infrastructure.ContentFormatters;
  using Infrastructure.RequestParameters;
  using ZentaNor.Decorators.Contract.Attributes;
  using Parameters;
  using Parameters.Helpers;
  using Infrastructure.netfx.System;

  public class Folder : IFolder, IControllerMetadata
  {
    private const string InfoUriPart = "info";

    private const string AclUriPart = "acl";

    private const string AncestryUriPart = "ancestry";

    private readonly IRequestBuilderFactory requestBuilderFactory;

    private readonly IContentFormattersFactory contentFormattersFactory;

    private readonly IClientProvider clientProvider;

    private readonly IParameterHelper parameterHelper;

    private readonly Helpers.IExecutionHelper executionHelper;

    public Folder(
      IRequestBuilderFactory requestBuilderFactory,
      IClientProvider clientProvider,
      IParameterHelper parameterHelper,
      Helpers.IExecutionHelper executionHelper,
      IContentFormattersFactory contentFormattersFactory)
    {
      this.requestBuilderFactory = requestBuilderFactory;
      this.clientProvider = clientProvider;
      this.parameterHelper = parameterHelper;
      this.executionHelper = executionHelper;
      this.contentFormattersFactory = contentFormattersFactory;
    }

    public ApiVersion ApiVersion => ApiVersion.V1;

    public string BaseUrlPart => "Folder";

    /// <summary>
    /// Lists one page of a folder's children at GET {parentFolderId}, always ordered by name.
    /// </summary>
    public OperationResult<NdContentItemsListWithAttributes> GetFolderContent(
      string parentFolderId,
      bool foldersOnly,
      string documentTypeFilter,
      List<int> profileAttributeIdsToLoad,
      string skipToken = null,
      CancellationToken token = default(CancellationToken),
      bool allResults = false)
    {
      Guard.NotNullOrEmpty(() => parentFolderId, parentFolderId);
      var builder = this.requestBuilderFactory.Get();
      builder.SetInitialData(this)
        .SetMethod(HttpMethod.Get)
        .AddUriPart(parentFolderId)
        .AddQueryParameter(new OrderByParameter().SetValue(NdSearchOrderBy.Name));

      // Only one limit is ever added. foldersOnly gives $top=500 whatever allResults is. Otherwise
      // allResults false gives $top=20, and allResults true adds no limit. For example,
      // foldersOnly=true with allResults=true still sends $top=500.
      if (foldersOnly)
      {
        builder.AddQueryParameter(new TopParameter(500));
      }
      else if (!allResults)
      {
        builder.AddQueryParameter(new TopParameter(20));
      }

      var selectParameter = new SelectParameter().AppendValue(SelectParameter.StandardAttributes);
      // Profile attributes are selected only when documents may be returned. The flag passed to
      // the helper below is still computed from the list alone.
      if (!foldersOnly)
      {
        selectParameter.AddCustomAttributes(profileAttributeIdsToLoad);
      }

      // CheckedOutBy is selected on paged calls only, in the same way as the filter listing.
      if (!allResults)
      {
        selectParameter.AppendValue(SelectParameter.CheckedOutBy);
      }

      builder.AddQueryParameter(selectParameter);

      if (!string.IsNullOrEmpty(skipToken))
      {
        builder.AddQueryParameter(new SkipTokenParameter(skipToken));
      }

      // Passes the container extensions and true to the helper, and sends the filter only when the
      // helper returns one.
      var filterParameter = this.parameterHelper.GetExtensionsFilter(documentTypeFilter, FilterParameter.ContainerExtensions, foldersOnly, true);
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
    /// Reads folder info at GET {id}/info, always sending the long-name parameter.
    /// </summary>
    public OperationResult<NdDocumentInformation> GetFolderInfo(string id, CancellationToken token = default(CancellationToken), bool useLongName = false)
    {
      Guard.NotNullOrEmpty(() => id, id);
      var request = this.requestBuilderFactory.Get()
        .SetInitialData(this)
        .SetMethod(HttpMethod.Get)
        .AddUriPart(id)
        .AddUriPart(Folder.InfoUriPart)
        .AddQueryParameter(new UseLongNameParameter(useLongName))
        .Build<NdDocumentInformation>();
      return request.Execute(this.clientProvider.GetDefaultClient(), token);
    }

    /// <summary>
    /// Reads the folder's access list at GET {id}/acl.
    /// </summary>
    public OperationResult<NdDocumentPermission[]> GetFolderPermissions(string id, CancellationToken token = default(CancellationToken))
    {
      Guard.NotNullOrEmpty(() => id, id);
      var request = this.requestBuilderFactory.Get()
        .SetInitialData(this)
        .SetMethod(HttpMethod.Get)
        .AddUriPart(id)
        .AddUriPart(Folder.AclUriPart)
        .Build<NdDocumentPermission[]>();
      return request.Execute(this.clientProvider.GetDefaultClient(), token);
    }

    /// <summary>
    /// Reads the folder's ancestor chain at GET {id}/ancestry. The method is marked with
    /// ContentCacheMethod, takes no cancellation token and runs without one.
    /// </summary>
    [ContentCacheMethod]
    public OperationResult<NdDocumentParent[]> GetFolderParents(string id, bool useLongName = false)
    {
      Guard.NotNullOrEmpty(() => id, id);
      var request = this.requestBuilderFactory.Get()
        .SetInitialData(this)
        .SetMethod(HttpMethod.Get)
        .AddUriPart(id)
        .AddUriPart(Folder.AncestryUriPart)
        .AddQueryParameter(new UseLongNameParameter(useLongName))
        .Build<NdDocumentParent[]>();
      return request.Execute(this.clientProvider.GetDefaultClient());
    }

    /// <summary>
    /// Files a document into the folder with a POST to {folderId}, using body parameters from the
    /// helper. Only folderId is checked.
    /// </summary>
    public OperationResult FileDocumentToFolder(string folderId, string documentId, CancellationToken token = default(CancellationToken))
    {
      Guard.NotNullOrEmpty(() => folderId, folderId);
      var request = this.requestBuilderFactory.Get()
        .SetInitialData(this)
        .SetMethod(HttpMethod.Post)
        .AddUriPart(folderId)
        .AddBodyParameter(this.parameterHelper.GetFileDocumentParameters(documentId))
        .Build<dynamic>();
      return new OperationResult(request.Execute(this.clientProvider.GetDefaultClient(), token));
    }

    /// <summary>
    /// Creates a folder with a POST to the base part. The name, parent and cabinet go in the body,
    /// and only folderName is checked.
    /// </summary>
    public OperationResult<NdDocumentInformation> CreateFolder(
      string folderName,
      string directoryId,
      string cabinetId,
      int? indexingPriority = null,
      CancellationToken token = default(CancellationToken))
    {
      Guard.NotNullOrEmpty(() => folderName, folderName);

      var builder = this.requestBuilderFactory.Get();
        builder.SetInitialData(this)
        .SetMethod(HttpMethod.Post)
        .AddBodyParameter(new NameParameter(folderName))
        .AddBodyParameter(new RequestParameter<string>("parent", directoryId))
        .AddBodyParameter(new RequestParameter<string>("cabinet", cabinetId));
        // The indexing priority is sent as a query parameter only when a value is given. For
        // example, 3 adds the parameter and null omits it.
        if (indexingPriority != null)
        {
          builder.AddQueryParameter(new IndexingPriorityParameter((int)indexingPriority));
        }

        var request = builder.Build<NdDocumentInformation>();

      return request.Execute(
        this.clientProvider.GetDefaultClient(),
        token);
    }

    /// <summary>
    /// Creates a folder in a given replica. Both folderName and replicaId are required. directoryId
    /// is sent twice: as the "container" query parameter and as the "parent" body field. This
    /// overload takes no cancellation token.
    /// </summary>
    public OperationResult<NdDocumentInformation> CreateFolder(
      string folderName,
      string directoryId,
      string cabinetId,
      string replicaId)
    {
      Guard.NotNullOrEmpty(() => folderName, folderName);
      Guard.NotNullOrEmpty(() => replicaId, replicaId);

      var request = this.requestBuilderFactory.Get()
        .SetInitialData(this)
        .SetMethod(HttpMethod.Post)
        .AddQueryParameter(new RequestParameter<string>("replica", replicaId))
        .AddQueryParameter(new RequestParameter<string>("container", directoryId))
        .AddBodyParameter(new NameParameter(folderName))
        .AddBodyParameter(new RequestParameter<string>("parent", directoryId))
        .AddBodyParameter(new RequestParameter<string>("cabinet", cabinetId))
        .Build<NdDocumentInformation>();

      return request.Execute(this.clientProvider.GetDefaultClient());
    }

    /// <summary>
    /// Renames a folder with a PUT to {id}/info and sync=true. The new name is sent as a single
    /// JSON object using a formatter created here, and the result is the updated stat.
    /// </summary>
    public OperationResult<NdDocumentStat> RenameFolder(string id, string newName)
    {
      Guard.NotNullOrEmpty(() => id, id);

      Guard.NotNullOrEmpty(() => newName, newName);

      return this.requestBuilderFactory.Get()
        .SetInitialData(this)
        .SetMethod(HttpMethod.Put)
        .AddUriPart(id)
        .AddUriPart("info")
        .AddQueryParameter(new RequestParameter<bool>("sync", true))
        .AddBodyParameter(new NewNameParameter().SetValue(newName))
        .SetContentFormatter(new JsonSingleObjectFormatter())
        .Build<NdDocumentStat>()
        .Execute(this.clientProvider.GetDefaultClient());
    }

    /// <summary>
    /// Replaces the folder's profile attributes with a PUT to {id}/info. The predicate rejects both
    /// null and an empty sequence: for null, attributes?.Any() is null, which does not equal true.
    /// The JSON single-object formatter comes from the formatter factory.
    /// </summary>
    public OperationResult SetFolderProfile(string id, IEnumerable<NdDocumentAttribute> profile)
    {
      Guard.NotNullOrEmpty(() => id, id);
      Guard.IsValid(() => profile, profile, attributes => attributes?.Any() == true, "Parameter cannot be empty.");

      var request = this.requestBuilderFactory.Get()
        .SetInitialData(this)
        .SetMethod(HttpMethod.Put)
        .AddUriPart(id)
        .AddUriPart(Folder.InfoUriPart)
        .AddBodyParameter(new CustomAttributesParameter(profile))
        .SetContentFormatter(contentFormattersFactory.GetSpecific<JsonSingleObjectFormatter>())
        .Build<dynamic>();

      return new OperationResult(request.Execute(this.clientProvider.GetDefaultClient()));
    }

    /// <summary>
    /// Deletes the folder at DELETE {id}. Both deleteContents and force are always sent, whether
    /// true or false.
    /// </summary>
    public OperationResult DeleteFolder(string id, bool deleteContent, bool isForceDelete)
    {
      Guard.NotNullOrEmpty(() => id, id);

      var builder = this.requestBuilderFactory.Get()
        .SetInitialData(this)
        .SetMethod(HttpMethod.Delete)
        .AddUriPart(id)
        .AddQueryParameter(new RequestParameter<bool>("deleteContents", deleteContent))
        .AddQueryParameter(new RequestParameter<bool>("force", isForceDelete));       

      return new OperationResult(builder.Build<dynamic>().Execute(this.clientProvider.GetDefaultClient()));
    }

    /// <summary>
    /// Deletes the folder in a given replica. Both ids are required, and deleteContents is always
    /// sent as true, so the caller only chooses force.
    /// </summary>
    public OperationResult DeleteFolder(string id, string replicaId, bool isForceDelete)
    {
      Guard.NotNullOrEmpty(() => id, id);

      Guard.NotNullOrEmpty(() => replicaId, replicaId);

      var builder = this.requestBuilderFactory.Get()
        .SetInitialData(this)
        .SetMethod(HttpMethod.Delete)
        .AddUriPart(id)
        .AddQueryParameter(new ReplicaParameter(replicaId))
        .AddQueryParameter(new RequestParameter<bool>("deleteContents", true))
        .AddQueryParameter(new RequestParameter<bool>("force", isForceDelete));

      return new OperationResult(builder.Build<dynamic>().Execute(this.clientProvider.GetDefaultClient()));
    }
  }
}

/*
 * Reads V1 user-group data: a group's info at GET {groupId}/info and its member list at GET
 * {groupId}/members. The result types NdUserGroup and NdUserInfo are aliased to the client DTO
 * types. Both methods check the group id, seed the builder with this controller's metadata
 * ("Group" base part) and run on the default client with the caller's token.
 */
namespace ZentaNor.Rest.V1.Controllers
{
  using System.Net.Http;
  using System.Threading;
  using Contracts.Controllers.V1;
  using Contracts.Enums;
  using Contracts.Models;
  using Contracts.Models.V1;
  using Infrastructure.Interfaces;
  using ZentaNor.Decorators.Contract.Attributes;
  using Infrastructure.netfx.System;
  using NdUserGroup = ZentaNor.Rest.Client.DTO.NdUserGroup;
  using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

  public class Group : IGroup, IControllerMetadata
  {
    private const string InfoUriPart = "info";

    private const string MembershipUriPart = "members";

    private readonly IRequestBuilderFactory requestBuilderFactory;

    private readonly IClientProvider clientProvider;

    public Group(IClientProvider clientProvider, IRequestBuilderFactory requestBuilderFactory)
    {
      this.clientProvider = clientProvider;
      this.requestBuilderFactory = requestBuilderFactory;
    }

    public ApiVersion ApiVersion => ApiVersion.V1;

    public string BaseUrlPart => "Group";

    /// <summary>
    /// Returns the group's descriptive record from its info endpoint.
    /// </summary>
    public OperationResult<NdUserGroup> GetGroupInfo(string groupId, CancellationToken token = default(CancellationToken))
    {
      Guard.NotNullOrEmpty(() => groupId, groupId);
      var request = this.requestBuilderFactory.Get()
        .SetInitialData(this)
        .SetMethod(HttpMethod.Get)
        .AddUriPart(groupId)
        .AddUriPart(Group.InfoUriPart)
        .Build<NdUserGroup>();
      return request.Execute(this.clientProvider.GetDefaultClient(), token);
    }

    /// <summary>
    /// Returns the members as an array of user records. This method is marked with
    /// ContentCacheMethod, while GetGroupInfo is not.
    /// </summary>
    [ContentCacheMethod]
    public OperationResult<NdUserInfo[]> GetGroupMembers(string groupId, CancellationToken token = default(CancellationToken))
    {
      Guard.NotNullOrEmpty(() => groupId, groupId);
      var request = this.requestBuilderFactory.Get()
        .SetInitialData(this)
        .SetMethod(HttpMethod.Get)
        .AddUriPart(groupId)
        .AddUriPart(Group.MembershipUriPart)
        .Build<NdUserInfo[]>();
      return request.Execute(this.clientProvider.GetDefaultClient(), token);
    }
  }
}

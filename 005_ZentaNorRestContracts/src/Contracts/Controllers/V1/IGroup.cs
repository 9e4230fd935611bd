using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using NdUserGroup = ZentaNor.Rest.Client.DTO.NdUserGroup;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.Rest.Contracts.Controllers.V1
{
    /// <summary>
    /// Provides methods to retreive information about user groups
    /// </summary>
    public interface IGroup
    {
        /// <summary>
        /// Returns group info
        /// </summary>
        /// <param name="groupId">string representation of group guid id</param>
        /// <returns>Operation result with NdUserGroup if success, otherwise operation result with null</returns>
        OperationResult<NdUserGroup> GetGroupInfo(string groupId, System.Threading.CancellationToken token = default);

        /// <summary>
        /// Returns array of group members
        /// </summary>
        /// <param name="groupId">guid representation of group id</param>
        /// <returns>OperationResult with array of NdUserInfo objects if success, otherwise OperationResult with null</returns>
        OperationResult<NdUserInfo[]> GetGroupMembers(string groupId, System.Threading.CancellationToken token = default);
    }
}

using ZentaNor.Client.Common.Contracts.Models;

using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    /// <summary>
    /// Provides access to ND storage to get/set user specific info
    /// </summary>
    public interface IUserAdapter
    {
        /// <summary>
        /// Gets the current user id from ND storage
        /// </summary>
        /// <returns>Logged on user's ID</returns>
        OperationResult<string> GetCurrentUserId();

        /// <summary>
        /// Gets the current user info from the ND storage
        /// </summary>
        /// <returns>Logged on user's info</returns>
        OperationResult<UserInfo> GetCurrentUserInfo();

        /// <summary>
        /// Gets the user info from the ND storage
        /// </summary>
        /// <param name="id">User ID</param>
        /// <returns>User's info</returns>
        OperationResult<UserInfo> GetUserInfo(string id);

        /// <summary>
        /// Takes the REST client DTO NdUserInfo, while the getters above return UserInfo. The
        /// result wraps a bool alongside the operation status.
        /// </summary>
        OperationResult<bool> SaveCurrentUserData(NdUserInfo userInfo);
    }
}

/*
 * Fetches the current user's id and info or any user's info by id, and saves current user data,
 * each result wrapped in OperationResult.
 */
using ZentaNor.Client.Common.Models;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IUserAdapter
    {
        OperationResult<string> GetCurrentUserId();

        OperationResult<UserInfo> GetCurrentUserInfo();

        OperationResult<UserInfo> GetUserInfo(string id);

        OperationResult<bool> SaveCurrentUserData(NdUserInfo userInfo);
    }
}

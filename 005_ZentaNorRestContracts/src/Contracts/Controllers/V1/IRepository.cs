using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using NdRepositoryUserInfo = ZentaNor.Rest.Client.DTO.NdRepositoryUserInfo;

namespace ZentaNor.Rest.Contracts.Controllers.V1
{
    /// <summary>
    /// Repository-level lookups in V1. GetRepositoryGroups takes every filter as an optional
    /// nullable value, with the cancellation token last after returnInfo, so pass the token by
    /// name. With paging set to true, the skipToken joins the item position and the last returned
    /// group name with a bar. After a page ending at item 500 with the group Group_Name_Test, send
    /// 500|Group_Name_Test.
    /// </summary>
    public interface IRepository
    {
        /// <summary>
        /// Gets repository info
        /// </summary>
        /// <param name="repositoryId">repository id</param>
        /// <returns>NdRepositoryInfo</returns>
        OperationResult<NdRepositoryInfo> GetRepositoryInfo(string repositoryId, System.Threading.CancellationToken token = default);
        /// <summary>
        /// Returns repository users
        /// </summary>
        /// <param name="repositoryId">repository codename</param>
        /// <returns>repository users</returns>
        OperationResult<NdRepositoryUserInfo[]> GetRepositoryUsers(string repositoryId, System.Threading.CancellationToken token = default);
        /// <summary>
        /// Returns repository groups
        /// </summary>
        /// <param name="repositoryId">repository codename</param>
        /// <param name="startsWithName">group name starts with</param>
        /// <param name="includeUnlisted">whether to include unlisted user or not</param>
        /// <param name="top">number of returned results</param>
        /// <param name="paging">provide a skipToken to this and following requests to use paging</param>
        /// <param name="skipToken">this method accepts 2 skipToken - skipToken and pkSkipToken; provide skipToken when paging=false.
        /// provide pkSkipToken when paging=true; input value should in the following format $"{pkSkipToke}|{groupName}
        /// where groupName = last returned group name, so full skipToken = "500|Group_Name_Test", this skipToken should be send to get repository groups by 500th item </param>
        /// <returns>repository groups and skipToken</returns>
        OperationResult<NdRepositoryGroupList> GetRepositoryGroups(string repositoryId, string startsWithName = null, bool? includeUnlisted = null, int? top = null, bool? paging = null, string skipToken = null, bool returnInfo = false, System.Threading.CancellationToken token = default);
    }
}

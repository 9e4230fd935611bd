/*
 * Extends IOAuthUtilities with fetching user info for an access token, and with the same
 * optional-client configuration lookup as ICustomAuthenticationAdapter. NdUserInfo is aliased to
 * the Rest.Client.DTO type.
 */
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ICustomOAuthUtilities : IOAuthUtilities
    {
        NdUserInfo GetUserInfo(string accessToken);

        CustomAuthenticationConfiguration GetAuthenticationConfiguration(string clientId = null, string clientSecret = null);
    }
}

/*
 * Extends IAuthenticationAdapter with authentication from a refresh-token response and with
 * retrieval of a custom configuration, where clientId and clientSecret both default to null. The
 * alias pins NdRefreshTokenResponse to the Rest.Client.DTO type.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using NdRefreshTokenResponse = ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ICustomAuthenticationAdapter : IAuthenticationAdapter
    {
        bool Authenticate(NdRefreshTokenResponse tokens);

        CustomAuthenticationConfiguration GetAuthenticationConfiguration(string clientId = null, string clientSecret = null);
    }
}

using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.Infrastructure.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ICustomAuthenticationAdapter : IAuthenticationAdapter
    {
        bool Authenticate(NdRefreshTokenResponse tokens);

        CustomAuthenticationConfiguration GetAuthenticationConfiguration(string clientId = null, string clientSecret = null);
    }
}

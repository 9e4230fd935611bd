/*
 * Contract that reads a session value by eId and tells whether advanced authentication is enabled.
 */
using System.Threading.Tasks;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.NdClick.Contracts.Interfaces.Api
{
    public interface IUser
    {
        Task<NdSessionValueInfo> GetNdClickSessionValue(string eId);

        Task<bool> GetAdvancedAuthenticationEnabled(bool invalidateCache);
    }
}

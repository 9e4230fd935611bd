/*
 * Contract that reads a cabinet's settings by cabinet id, asynchronously.
 */
using System.Threading.Tasks;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.NdClick.Contracts.Interfaces.Api
{
    public interface ICabinet
    {
        Task<NdCabinetSettings> Settings(string cabinetId);
    }
}

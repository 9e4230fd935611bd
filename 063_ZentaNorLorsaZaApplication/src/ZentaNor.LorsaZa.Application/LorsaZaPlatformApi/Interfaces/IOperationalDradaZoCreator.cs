using ZentaNor.LorsaZa.Common.Infrastructure;
using ZentaNor.Rest.Client;

namespace ZentaNor.LorsaZa.Application.LorsaZaPlatformApi.Interfaces
{
    /// <summary>
    /// Makes the REST client of the ZentaNor platform for the signed-in user.
    /// </summary>
    public interface IOperationalDradaZoCreator
    {
        RequestResult<IOperationalDradaZo> CreateDradaZo();
    }
}

using ZentaNor.Rest.Contracts.Controllers.NdThread;
using ZentaNor.Rest.Contracts.Controllers.V1;
using ZentaNor.Rest.Contracts.Controllers.V2;

namespace ZentaNor.Rest.Contracts.Controllers
{
    /// <summary>
    /// Interface for rest api facade.
    /// </summary>
    public interface IRestApiFacade
    {
        /// <summary>
        /// Gets access to all V1 api services
        /// </summary>
        IV1Facade V1 { get; }

        /// <summary>
        /// Gets access to all V2 api services
        /// </summary>
        IV2Facade V2 { get; }

        /// <summary>
        /// Gets access to ND Thread api services
        /// </summary>
        INdThreadFacade NdThread { get; }
    }
}

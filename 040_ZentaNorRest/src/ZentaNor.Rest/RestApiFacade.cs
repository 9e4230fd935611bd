/*
 * Bundles the V1, V2 and NdThread facades behind one object. Each arrives through the constructor
 * and is exposed as a read-only property.
 */
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Controllers.NdThread;
using ZentaNor.Rest.Contracts.Controllers.V1;
using ZentaNor.Rest.Contracts.Controllers.V2;

namespace ZentaNor.Rest
{
    public class RestApiFacade : IRestApiFacade
    {
        public RestApiFacade(IV1Facade v1, IV2Facade v2, INdThreadFacade ndThread)
        {
            V1 = v1;
            V2 = v2;
            NdThread = ndThread;
        }

        public IV1Facade V1 { get; }

        public IV2Facade V2 { get; }

        public INdThreadFacade NdThread { get; }
    }
}

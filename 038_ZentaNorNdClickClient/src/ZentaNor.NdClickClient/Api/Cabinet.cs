/*
 * Fetches a cabinet's settings through the REST facade. The wrapper runs the call, so a thrown
 * exception comes back as a failed result.
 */
using System.Threading.Tasks;
using ZentaNor.NdClick.Contracts.Interfaces.Api;
using ZentaNor.NdClickClient.BusinessLogic.Infrastructure.Interfaces;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.NdClickClient.Api
{
    public class Cabinet : ICabinet
    {
        private readonly IRestApiFacade restApiFacade;
        private readonly IRestApiWrapper restApiWrapper;

        public Cabinet(IRestApiFacade restApiFacade, IRestApiWrapper restApiWrapper)
        {
            this.restApiFacade = restApiFacade;
            this.restApiWrapper = restApiWrapper;
        }

        public async Task<NdCabinetSettings> Settings(string cabinetId)
        {
            var response = await restApiWrapper.MakeRequestSafe(() => restApiFacade.V1.Cabinet.GetCabinetSettings(cabinetId));
            // A failed call, including an exception caught by the wrapper, gives null, so callers
            // must check for null rather than catch.
            return response.HasResult ? response.Result : null;
        }
    }
}

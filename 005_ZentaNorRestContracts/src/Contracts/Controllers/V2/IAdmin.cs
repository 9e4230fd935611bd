using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Rest.Contracts.Controllers.V2
{
    /// <summary>
    /// Administrative V2 calls. GetFlexStoreLocations is scoped to one repository id and needs a
    /// token with admin rights. It returns no locations unless FlexStore is configured.
    /// </summary>
    public interface IAdmin
    {
        /// <summary>
        /// Returns the list of possible Storage Provider and location combinations available with the FlexStore configuration.
        /// This set typically contains a single FlexStore provider type at one or more locations, but could potentially contain other provider types.  
        /// 
        /// This will only return results when FlexStore is configured.  
        /// Requires a Token with Admin rights. 
        /// </summary>
        /// <param name="repositoryId">Repository ID for results</param>
        OperationResult<FlexStoreLocationInfo[]> GetFlexStoreLocations(string repositoryId, System.Threading.CancellationToken token = default);
    }
}

using System.Threading;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using NdSecurityTemplate = ZentaNor.Rest.Client.DTO.NdSecurityTemplate;

namespace ZentaNor.Rest.Contracts.Controllers.V1
{
    /// <summary>
    /// Cabinets services.
    /// </summary>
    public interface ICabinet
    {
        /// <summary>
        /// Gets the attributes information of a cabinet.
        /// </summary>
        /// <param name="parentCabinetId">The ID of cabinet.</param>
        /// <param name="token">The token.</param>
        /// <returns>OperationResult of array <see cref="NdCustomAttrInfo"/></returns>
        OperationResult<NdCustomAttrInfo[]> GetCabinetAttributes(string parentCabinetId, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Gets the list of folders in a cabinet.
        /// </summary>
        /// <param name="parentCabinetId">The ID of parent cabinet.</param>
        /// <returns>OperationResult of <see cref="NdList"/></returns>
        OperationResult<NdList> GetCabinetFolders(string parentCabinetId);

        /// <summary>
        /// Gets the list information of a cabinet.
        /// </summary>
        /// <param name="id">The ID of cabinet.</param>
        /// <param name="token">The token.</param>
        /// <returns>OperationResult of <see cref="NdCabinetInfo"/></returns>
        OperationResult<NdCabinetInfo> GetCabinetInfo(string id, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Gets the settings of a cabinet.
        /// </summary>
        /// <param name="id">The ID of cabinet.</param>
        /// <param name="token">The token.</param>
        /// <returns>OperationResult of <see cref="NdCabinetSettings"/></returns>
        OperationResult<NdCabinetSettings> GetCabinetSettings(string id, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Gets the permission list of a cabinet.
        /// </summary>
        /// <param name="id">The ID of cabinet.</param>
        /// <param name="token">The token.</param>
        /// <returns>OperationResult of array <see cref="NdDocumentPermission"/></returns>
        OperationResult<NdDocumentPermission[]> GetCabinetMembership(string id, CancellationToken token = default(CancellationToken));
        
        /// <summary>
        /// Get the secuity templates of a cabinet.
        /// </summary>
        /// <param name="cabinetId">The ID of cabinet.</param>
        /// <param name="loadDisplayNames">set true if need to load display names otherwise set false.</param>
        /// <returns>OperationResult of array <see cref="NdSecurityTemplate"/></returns>
        OperationResult<NdSecurityTemplate[]> GetCabinetSecurityTemplates(string cabinetId, CancellationToken token = default(CancellationToken), bool loadDisplayNames = false);

        /// <summary>
        /// Get the profile templates of a cabinet.
        /// </summary>
        /// <param name="cabinetId"> The ID of cabinet.</param>
        /// <returns>OperationResult of array <see cref="NdProfileTemplate"/></returns>
        OperationResult<NdProfileTemplate[]> GetCabinetProfileTemplates(string cabinetId, CancellationToken token = default(CancellationToken));
    }
}

/*
 * Contract for cabinet lookups and workspace actions. Every call returns an OperationResult, and
 * the cabinet id plus parent and optional child attribute values identify a workspace.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    using ZentaNor.Client.Common.Models;
    using ZentaNor.Rest.Client;
    using ZentaNor.Rest.Client.DTO;

    public interface ICabinetManagementAdapter
    {
        OperationResult<CabinetInfo> GetCabinetInfo(string id);

        OperationResult<CabinetMetadata> GetCabinetMetadata(string id);

        /// <summary>
        /// operationId is optional and defaults to null, here and in AddWorkspaceToRecentByProfile.
        /// </summary>
        OperationResult AddWorkspaceToRecent(string cabinetId, string workspaceId, string operationId = null);

        OperationResult<StorageItemInfo> AddWorkspaceToRecentByProfile(string cabinetId, string parentAttributeValue, string childAttributeValue = null, string operationId = null);

        OperationResult<StorageItemInfo> AddWorkspaceToFavorites(string cabinetId, string parentAttributeValue, string childAttributeValue = null);

        OperationResult<NdDirectoryMetadata> GetProfileAttributes(StorageItemInfo model);

        OperationResult<NdCabinetSettings> GetCabinetSettings(string cabinetId);

        OperationResult<NdDirectoryMetadata> GetEmailProfileAttributes(StorageItemInfo model);
    }
}

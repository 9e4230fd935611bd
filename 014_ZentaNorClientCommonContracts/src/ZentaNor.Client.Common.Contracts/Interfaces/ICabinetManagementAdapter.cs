/*
 * Cabinet-level queries and workspace list updates, each returning an OperationResult, with the
 * typed form carrying the fetched data. Through IAreaAwareClass, every implementation also exposes
 * a DecoratorArea. A workspace can be added to recents either by workspace id or by profile
 * attribute values, and the by-profile and favorites calls return the resulting StorageItemInfo.
 */
using System.Collections.Generic;

using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using NdSecurityTemplate = ZentaNor.Rest.Client.DTO.NdSecurityTemplate;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface ICabinetManagementAdapter : IAreaAwareClass
    {
        OperationResult<CabinetInfo> GetCabinetInfo(string id);
        OperationResult<CabinetMetadata> GetCabinetMetadata(string id);
        /// <summary>
        /// operationId defaults to null here and in every other method that takes it.
        /// </summary>
        OperationResult AddWorkspaceToRecent(string cabinetId, string workspaceId, string operationId = null);
        OperationResult<StorageItemInfo> AddWorkspaceToRecentByProfile(string cabinetId, string parentAttributeValue, string childAttributeValue = null, string operationId = null);
        OperationResult<StorageItemInfo> AddWorkspaceToFavorites(string cabinetId, string parentAttributeValue, string childAttributeValue = null);
        /// <summary>
        /// loadDefaultings defaults to false, as it does in GetEmailProfileAttributes.
        /// </summary>
        OperationResult<NdDirectoryMetadata> GetProfileAttributes(StorageItemInfo model, bool loadDefaultings = false);
        OperationResult<NdCabinetSettings> GetCabinetSettings(string cabinetId);
        OperationResult<NdDirectoryMetadata> GetEmailProfileAttributes(StorageItemInfo model, bool loadDefaultings = false);
        OperationResult<ShortCabinetMetadata> GetShortCabinetMetadata(string cabinetId);
        OperationResult<List<NdSecurityTemplate>> GetSecurityTemplates(string cabinetId);
        /// <summary>
        /// The parameter is spelled cabientId, so callers using named arguments must use that
        /// spelling.
        /// </summary>
        OperationResult<List<NdProfileTemplate>> GetProfileTemplates(string cabientId);
        OperationResult<NdDocumentInformation> GetItemInfo(string id, StorageItemType storageItemType);

        OperationResult<List<DefaultCabinetTemplate>> GetDefaultTemplate(string cabinetId, string operationId = null);

    }
}

/*
 * Exposes cabinet, profile, template and workspace operations by forwarding each call to the
 * IZentaNorAdapter given at construction and held in Adapter. Most methods return the adapter's
 * OperationResult unchanged. The two profile-attribute readers return early on a null model. The
 * favorites and recent-workspace-by-id calls rebuild their result through an OperationResult
 * constructor. Adapter has a public setter, so replacing it redirects every later call.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using NdSecurityTemplate = ZentaNor.Rest.Client.DTO.NdSecurityTemplate;

namespace ZentaNor.Client.BusinessLogic {
    public class CabinetManagementAdapter: ICabinetManagementAdapter, IAreaAwareClass {
        public CabinetManagementAdapter(IZentaNorAdapter adapter) {
            Adapter = adapter;
        }

        public DecoratorArea DecoratorArea { get; set; }
        
        public IZentaNorAdapter Adapter { get; set; }

        /// <summary>
        /// With a null model no adapter call is made and
        /// OperationResult.Successful&lt;NdDirectoryMetadata&gt;() is returned. Otherwise the
        /// model's Id and ItemType identify the item, and loadDefaultings is passed through
        /// unchanged.
        /// </summary>
        public OperationResult<NdDirectoryMetadata> GetProfileAttributes(StorageItemInfo model, bool loadDefaultings = false) {
            return model == null ? OperationResult.Successful<NdDirectoryMetadata>() : Adapter.GetProfileAttributes(model.Id, model.ItemType, loadDefaultings);
        }
    
        public OperationResult<NdDocumentInformation> GetItemInfo(string id, StorageItemType storageItemType) {
            return Adapter.GetItemInfo(id, storageItemType);
        }

        /// <summary>
        /// Handles a null model the same way as GetProfileAttributes, but asks the adapter for the
        /// item's e-mail profile attributes.
        /// </summary>
        public OperationResult<NdDirectoryMetadata> GetEmailProfileAttributes(StorageItemInfo model, bool loadDefaultings = false) {
            return model == null ? OperationResult.Successful<NdDirectoryMetadata>() : Adapter.GetEmailProfileAttributes(model.Id, model.ItemType, loadDefaultings);
        }

        public OperationResult<CabinetInfo> GetCabinetInfo(string id) {
            return Adapter.GetCabinetInfo(id);
        }

        public OperationResult<CabinetMetadata> GetCabinetMetadata(string id) {
            return Adapter.GetCabinetMetadata(id);
        }

        /// <summary>
        /// The adapter's result is passed to an OperationResult&lt;StorageItemInfo&gt; constructor
        /// rather than returned directly. childAttributeValue defaults to null and is forwarded as
        /// is.
        /// </summary>
        public OperationResult<StorageItemInfo> AddWorkspaceToFavorites(string cabinetId, string parentAttributeValue, string childAttributeValue = null) {
            return new OperationResult<StorageItemInfo>(Adapter.AddWorkspaceToFavorites(cabinetId, parentAttributeValue, childAttributeValue));
        }

        /// <summary>
        /// Like AddWorkspaceToFavorites, this wraps the adapter's result in a new non-generic
        /// OperationResult. operationId defaults to null and is forwarded unchanged.
        /// </summary>
        public OperationResult AddWorkspaceToRecent(string cabinetId, string workspaceId, string operationId = null) {
            return new OperationResult(Adapter.AddWorkspaceToRecent(cabinetId, workspaceId, operationId));
        }

        /// <summary>
        /// Unlike AddWorkspaceToRecent, the adapter's typed result is returned directly, and the
        /// workspace is named by profile attribute values instead of by an id.
        /// </summary>
        public OperationResult<StorageItemInfo> AddWorkspaceToRecentByProfile(string cabinetId, string parentAttributeValue, string childAttributeValue = null, string operationId = null) {
            return Adapter.AddWorkspaceToRecentByProfile(cabinetId, parentAttributeValue, childAttributeValue, operationId);
        }

        public OperationResult<NdCabinetSettings> GetCabinetSettings(string cabinetId) {
            return Adapter.GetCabinetSettings(cabinetId);
        }
		
		public OperationResult<ShortCabinetMetadata> GetShortCabinetMetadata(string cabinetId) {
			return Adapter.GetShortCabinetMetadata(cabinetId);
		}
		
		public OperationResult<List<NdSecurityTemplate>> GetSecurityTemplates(string cabinetId){
			return Adapter.GetSecurityTemplates(cabinetId);
		}
        
        public OperationResult<List<NdProfileTemplate>> GetProfileTemplates(string cabientId) {
	        return Adapter.GetProfileTemplates(cabientId);
        }
        
        public OperationResult<List<DefaultCabinetTemplate>> GetDefaultTemplate(string cabinetId, string operationId = null) {
	        return Adapter.GetDefaultTemplate(cabinetId, operationId);
        }
	}
}

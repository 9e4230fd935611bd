/*
 * Save location chosen by the user, with its paths, cabinet id and profile attributes. IsValid
 * checks it against the cabinet's rules and the user's permissions, and when it fails it leaves
 * the reason in ValidationError, which is not serialized.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class LocationModel : SaveModelBase
    {
        public LocationModel(StorageItemInfo selectedLocationModel)
        {
            SelectedDirectoryModel = selectedLocationModel;
        }

        [DataMember]
        public string LocationPath { get; set; }

        [DataMember]
        public string TreeLocationPath { get; set; }

        [DataMember]
        public string CurrentCabinetId { get; set; }

        [DataMember]
        public List<ProfileAttribute> LocationProfileAttributes { get; set; }

        [IgnoreDataMember]
        public string ValidationError { get; set; }

        public bool IsValid(List<NdDocumentPermission> permissionsList)
        {
            // A cabinet that forces foldering accepts only folders; when there is no current
            // cabinet, this rule is skipped.
            if (this.CurrentCabinet != null && this.CurrentCabinet.ForceFoldering &&
                this.SelectedDirectoryModel.ItemType != StorageItemType.Folder)
            {
                ValidationError = Resources.InvalidFileCabinet;
                return false;
            }

            // Filters and workspaces pass without a permission check.
            if(this.SelectedDirectoryModel.ItemType == StorageItemType.Filter
                || this.SelectedDirectoryModel.ItemType == StorageItemType.Workspace)
            {
                return true;
            }

            // A single entry with Edit is enough, and an empty list fails; a true result leaves
            // any earlier ValidationError untouched.
            var hasEditPermissions = permissionsList.NullCheck(permissions 
                => permissions.Any(p => p.Edit), true);
            if (!hasEditPermissions)
            {
                ValidationError = Resources.NoAccessToLocation;
                return false;
            }
            return true;
        }
    }
}

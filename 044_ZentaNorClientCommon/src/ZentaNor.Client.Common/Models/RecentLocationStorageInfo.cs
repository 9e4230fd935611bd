/*
 * Records a recently used location: its StorageItemInfo and path, plus an optional cabinet id and
 * profile attribute values. One constructor wraps an existing item. A second builds a
 * StorageItemInfo from an id, a name and a numeric type. The third chains to the second and adds
 * the cabinet, the attribute values and two flags. The tree navigation path and both flags are not
 * serialized, so they are lost after a round trip.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class RecentLocationStorageInfo
    {
        /// <summary>
        /// Only this constructor sets ShouldUpdateTicks to true; the other two leave it false.
        /// </summary>
        public RecentLocationStorageInfo(StorageItemInfo storageItemInfo)
        {
            StorageItemInfo = storageItemInfo;
            ShouldUpdateTicks = true;
        }

        public RecentLocationStorageInfo(
            string locationId,
            string locationName,
            int locationType,
            string path,
            List<string> treeViewNavigationPath = null)
        {
            // The int is cast straight to StorageItemType with no range check, so an undefined
            // value is stored as it is.
            StorageItemInfo = new StorageItemInfo
            {
                Id = locationId,
                Name = locationName,
                ItemType = (StorageItemType)locationType,
            };

            Path = path;
            TreeViewNavigationPath = treeViewNavigationPath;
        }

        public RecentLocationStorageInfo(
            string locationId,
            string locationName,
            int locationType,
            string path,
            string cabinetId,
            List<ProfileAttributeValue> profileAttributesValue,
            List<string> treeViewNavigationPath = null,
            bool isRecentLocationFromSelectWorkspaceSilentSave = false,
            bool openLocationInEditProfileMode = false)
            : this(locationId, locationName, locationType, path, treeViewNavigationPath)
        {
            this.ProfileAttributeValues = profileAttributesValue;
            this.CabinetId = cabinetId;
            this.IsRecentLocationFromSelectWorkspaceSilentSave = isRecentLocationFromSelectWorkspaceSilentSave;
            this.OpenLocationInEditProfileMode = openLocationInEditProfileMode;
        }

        [DataMember]
        public StorageItemInfo StorageItemInfo { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public bool ShouldUpdateTicks { get; set; }

        [IgnoreDataMember]
        public List<string> TreeViewNavigationPath { get; set; }

        [DataMember]
        public List<ProfileAttributeValue> ProfileAttributeValues { get; set; }

        [DataMember]
        public string CabinetId { get; set; }

        /// <summary>
        /// False for both a null list and an empty list.
        /// </summary>
        [IgnoreDataMember]
        public bool DoProfileAttributeValuesExist => ProfileAttributeValues?.Any() == true;

        /// <summary>
        /// These flags have private setters, so only the third constructor can set them.
        /// </summary>
        [IgnoreDataMember]
        public bool IsRecentLocationFromSelectWorkspaceSilentSave { get; private set; }

        [IgnoreDataMember]
        public bool OpenLocationInEditProfileMode { get; private set; }
    }
}

namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using Splunk.Models;

    [DataContract]
    public class RecentLocationStorageInfo
    {
        /// <summary>
        /// Only this constructor sets ShouldUpdateTicks. Deserialization skips constructors and
        /// restores the stored value instead.
        /// </summary>
        public RecentLocationStorageInfo(StorageItemInfo storageItemInfo)
        {
            this.StorageItemInfo = storageItemInfo;
            this.ShouldUpdateTicks = true;
        }

        /// <summary>
        /// locationType is cast straight to StorageItemType without checking, so it must match one
        /// of that enum's numbers.
        /// </summary>
        public RecentLocationStorageInfo(string locationId, string locationIdentifier, string locationName, int locationType, string path, List<string> treeViewNavigationPath = null,  bool canBeUsedForAutoNavigation = true, List<NdPathItem> pathCollection = null)
        {
            this.StorageItemInfo = new StorageItemInfo() { Id = locationId, Identifier = locationIdentifier, Name = locationName, ItemType = (StorageItemType) locationType };
            this.Path = path;
            this.TreeViewNavigationPath = treeViewNavigationPath;
            this.CanBeUsedForAutoNavigation = canBeUsedForAutoNavigation;
            this.ServerPathCollection = pathCollection;
        }

        /// <summary>
        /// Chains without the auto-navigation argument, so CanBeUsedForAutoNavigation is true and
        /// ServerPathCollection null.
        /// </summary>
        public RecentLocationStorageInfo(
            string locationId,
            string locationIdentifier,
            string locationName,
            int locationType,
            string path,
            string cabinetId,
            List<ProfileAttributeValue> profileAttributesValue,
            List<string> treeViewNavigationPath = null,
            bool isRecentLocationFromSelectWorkspaceSilentSave = false,
            bool openLocationInEditProfileMode = false): this(locationId, locationIdentifier, locationName, locationType, path, treeViewNavigationPath)
        {
            this.ProfileAttributeValues = profileAttributesValue;
            this.CabinetId = cabinetId;
            this.IsRecentLocationFromSelectWorkspaceSilentSave = isRecentLocationFromSelectWorkspaceSilentSave;
            this.OpenLocationInEditProfileMode = openLocationInEditProfileMode;
        }

        /// <summary>
        /// Gets or sets the storage item information.
        /// </summary>
        [DataMember]
        public StorageItemInfo StorageItemInfo { get; set; }

        /// <summary>
        /// Gets or sets the storage location path.
        /// </summary>
        [DataMember]
        public string Path { get; set; }

        /// <summary>
        /// Whether this storage location should update its LastUsedTicks when saving.
        /// </summary>
        [DataMember]
        public bool ShouldUpdateTicks { get; set; }

        /// <summary>
        /// Path collection used for creating item path in the Tree View when loading workspaces.
        /// </summary>
        [IgnoreDataMember]
        public List<string> TreeViewNavigationPath { get; set; }

        /// <summary>
        /// Values of attributes
        /// </summary>
        [DataMember]
        public List<ProfileAttributeValue> ProfileAttributeValues { get; set; }

        /// <summary>
        /// Cabinet id
        /// </summary>
        [DataMember]
        public string CabinetId { get; set; }

        /// <summary>
        /// Whether this location item can be used for tree view auto navigation.
        /// </summary>
        [DataMember]
        public bool CanBeUsedForAutoNavigation { get; private set; }

        [DataMember]
        public bool ShowRepositoryInPath { get; set; }

        /// <summary>
        /// Server path collection.
        /// </summary>
        [DataMember]
        public List<NdPathItem> ServerPathCollection { get; set; }

        /// <summary>
        /// False for both null and empty lists.
        /// </summary>
        [IgnoreDataMember]
        public bool DoProfileAttributeValuesExist => this.ProfileAttributeValues?.Any() ?? false;

        /// <summary>
        /// Not serialized, like OpenLocationInEditProfileMode and TreeViewNavigationPath. These
        /// come back false or null after a round trip.
        /// </summary>
        [IgnoreDataMember]
        public bool IsRecentLocationFromSelectWorkspaceSilentSave { get; private set; }

        [IgnoreDataMember]
        public bool OpenLocationInEditProfileMode { get; private set; }
    }
}

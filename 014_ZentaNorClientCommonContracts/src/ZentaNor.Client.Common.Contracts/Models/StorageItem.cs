namespace ZentaNor.Client.Common.Contracts.Models
{
    /// <summary>
    /// Extensions for <see cref="StorageItemType"/>
    /// </summary>
    public static class StorageItemTypeExtensions
    {
        /// <summary>
        /// Whether a StorageItemType is a cabinet destination
        /// </summary>
        /// <param name="item">The storage item type</param>
        /// <param name="allowFileInWorkspaces">Whether filing in workspaces is allowed, if known</param>
        public static bool IsCabinetDestination(this StorageItemType item, System.Nullable<bool> allowFileInWorkspaces)
        {
            // && binds tighter than ||, so a Workspace counts only when filing in workspaces is
            // known and explicitly disallowed; null excludes it like true. The three cabinet types
            // qualify regardless.
            return item == StorageItemType.Cabinet ||
                   item == StorageItemType.CabinetWithWorkspaces ||
                   item == StorageItemType.CabinetFolders ||
                   allowFileInWorkspaces.HasValue &&
                   !allowFileInWorkspaces.Value &&
                   item == StorageItemType.Workspace;
        }

        /// <summary>
        /// Whether the StorageItemType is a reference to any type of cabinet
        /// </summary>
        public static bool IsCabinet(this StorageItemType item)
        {
            // CabinetFolders is a cabinet destination above but is not a cabinet here.
            return item == StorageItemType.Cabinet ||
                   item == StorageItemType.CabinetWithWorkspaces;
        }

        /// <summary>
        /// Whether the StorageItemType can be listed as a recent location
        /// </summary>
        public static bool CanBeRecentLocation(this StorageItemType item)
        {
            return supportedRecentItemTypes.Contains(item);
        }

        /// <summary>
        /// CabinetFolders is absent, so it can never be a recent location.
        /// </summary>
        private static readonly System.Collections.Generic.List<StorageItemType> supportedRecentItemTypes
            = new System.Collections.Generic.List<StorageItemType> {
            StorageItemType.Cabinet,
            StorageItemType.CabinetWithWorkspaces,
            StorageItemType.Folder,
            StorageItemType.Workspace,
            StorageItemType.Filter,
            StorageItemType.SavedSearch,
            StorageItemType.CollaborationSpace
            };
    }
}

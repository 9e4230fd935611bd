/*
 * Numeric storage item kinds, plus extension checks that classify a kind as a cabinet, a filing
 * destination or an allowed recent location.
 */
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Models
{
    /// <summary>
    /// Storage Items Types
    /// </summary>
    public enum StorageItemType
    {
        File = 1,
        Cabinet = 5,
        CabinetWithWorkspaces = 6,
        Workspace = 7,
        Folder = 10,
        Filter = 12,
        SavedSearch = 13,
        /// <summary>
        /// With no explicit value, this member follows SavedSearch and therefore equals 14.
        /// </summary>
        CabinetFolders,
    }

    public static class StorageItemTypeExtensions
    {
        private static readonly List<StorageItemType> supportedRecentItemTypes = new List<StorageItemType>
        {
            StorageItemType.Cabinet,
            StorageItemType.CabinetWithWorkspaces,
            StorageItemType.Folder,
            StorageItemType.Workspace,
            StorageItemType.Filter,
            StorageItemType.SavedSearch
        };

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, Workspace counts only when
        /// allowFileInWorkspaces is explicitly false; null or true excludes it.
        /// </summary>
        public static bool IsCabinetDestination(this StorageItemType item, bool? allowFileInWorkspaces)
            => item == StorageItemType.Cabinet || item == StorageItemType.CabinetWithWorkspaces ||
               item == StorageItemType.CabinetFolders ||
               (allowFileInWorkspaces.HasValue && !allowFileInWorkspaces.Value) && item == StorageItemType.Workspace;

        public static bool IsCabinet(this StorageItemType item)
            => item == StorageItemType.Cabinet || item == StorageItemType.CabinetWithWorkspaces;
        
        /// <summary>
        /// File and CabinetFolders are the only kinds missing from the list.
        /// </summary>
        public static bool CanBeRecentLocation(this StorageItemType item)
            => supportedRecentItemTypes.Contains(item);
    }
}

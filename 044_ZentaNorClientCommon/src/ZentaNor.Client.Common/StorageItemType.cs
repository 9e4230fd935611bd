/*
 * Storage item kinds with explicit values 1 to 13, so the default value 0 matches no member and
 * cast numbers stay fixed.
 */
namespace ZentaNor.Client.Common.Models
{
    public enum StorageItemType
    {
        RecentWorkspaces = 1,
        FavoriteWorkspaces = 2,
        CabinetFolders = 3,
        Repository = 4,
        Cabinet = 5,
        CabinetWithWorkspaces = 6,
        Folder = 7,
        File = 8,
        SavedSearch = 9,
        Filter = 10,
        Workspace = 11,
        User = 12,
        NavigationUnavailable = 13
    }
}

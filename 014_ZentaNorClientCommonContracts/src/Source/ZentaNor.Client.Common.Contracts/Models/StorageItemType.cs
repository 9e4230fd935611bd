/*
 * Classifies storage items with explicit codes: NoAccess is -1 and the rest run from 1 to 15, so
 * the default value 0 matches no named member.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum StorageItemType
    {
        NoAccess = -1,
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
        NavigationUnavailable = 13,
        CollaborationSpace = 14,
        CabinetCollaborationSpaces = 15,
    }
}

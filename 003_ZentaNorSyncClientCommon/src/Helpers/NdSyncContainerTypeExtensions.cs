/*
 * Maps each container type to its localised display label from the resource strings; CabinetFolder
 * shows the top-level-folder label.
 */
namespace ZentaNor.SyncClient.Common.Helpers
{
    using ZentaNor.SyncClient.Common.DAL.Models;
    using ZentaNor.SyncClient.Common.Properties;

    public static class NdSyncContainerTypeExtensions
    {
        public static string ToDisplayString(this NdSyncContainerType containerType)
        {
            switch (containerType)
            {
                case NdSyncContainerType.Repository:
                    return Resources.RepositoryContainer;
                case NdSyncContainerType.Cabinet:
                    return Resources.CabinetContainer;
                case NdSyncContainerType.Workspace:
                    return Resources.WorkspaceContainer;
                case NdSyncContainerType.Filter:
                    return Resources.FilterContainer;
                case NdSyncContainerType.CabinetFolder:
                    return Resources.TopLevelFolderContainer;
                case NdSyncContainerType.Folder:
                    return Resources.FolderContainer;
                case NdSyncContainerType.CollaborationSpace:
                    return Resources.CollaborationSpace;
            }

            // Any value without a case above yields an empty string instead of throwing.
            return string.Empty;
        }
    }
}

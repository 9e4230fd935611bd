namespace ZentaNor.Client.Common.Contracts
{
    /// <summary>
    /// Contains common identifiers between different parts of the platform
    /// </summary>
    public static class CommonIdentifiers
    {
        /// <summary>
        /// Id of the RecentWorkspaces pseudo folder.
        /// <see cref="ZentaNor.Client.Common.Contracts.Models.WorkspaceInfo.IsPseudoRecentWorkspace" />
        /// </summary>
        public const string RecentWorkspacesId = "RecentWorkspaces";

        /// <summary>
        /// Id of the FavoriteWorkspaces pseudo folder.
        /// <see cref="ZentaNor.Client.Common.Contracts.Models.WorkspaceInfo.IsPseudoFavoriteWorkspace" />
        /// </summary>
        public const string FavoriteWorkspacesId = "FavoriteWorkspaces";

        /// <summary>
        /// Id of the Folders pseudo folder.
        /// <see cref="ZentaNor.Client.Common.Contracts.Models.WorkspaceFolderInfo.IsPseudoFolder" />
        /// </summary>
        public const string FoldersId = "Folders";
    }
}

using System.ComponentModel;

namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    ///     ContainerType
    /// </summary>
    public enum ContainerType
    {
        /// <summary>
        ///     No Access
        /// </summary>
        NoAccess = -1,

        /// <summary>
        ///     Repository
        /// </summary>
        Repository = 0,

        /// <summary>
        ///     Cabinet
        /// </summary>
        Cabinet = 1,

        /// <summary>
        ///     Folder
        /// </summary>
        Folder = 2,

        /// <summary>
        ///     Workspace
        /// </summary>
        Workspace = 3,

        /// <summary>
        ///     Filter
        /// </summary>
        Filter = 4,

        /// <summary>
        ///     Saved search
        /// </summary>
        SavedSearch = 5,

        /// <summary>
        ///     Share space
        /// </summary>
        ShareSpace = 6,

        /// <summary>
        ///     Collaboration space
        /// </summary>
        [Description("Collaboration Space")]  
        CollaborationSpace = 7,
        MatterCenter = 8
    }
}

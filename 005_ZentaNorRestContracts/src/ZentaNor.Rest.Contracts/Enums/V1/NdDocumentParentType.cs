namespace ZentaNor.Rest.Contracts.Enums.V1
{
    /// <summary>
    ///     NdDocumentParentType
    /// </summary>
    public enum NdDocumentParentType
    {
        /// <summary>
        ///     The folder
        /// </summary>
        Folder = 0,

        /// <summary>
        ///     The workspace
        /// </summary>
        Workspace = 1,

        /// <summary>
        ///     The unknown
        /// </summary>
        Unknown = 2,

        /// <summary>
        ///     The collaboration space
        /// </summary>
        CollaborationSpace = 3,
        /// <summary>
        /// Cabinet is 4. Unknown is 2, so an unset value reads as Folder (0).
        /// </summary>
        Cabinet = 4
    }
}

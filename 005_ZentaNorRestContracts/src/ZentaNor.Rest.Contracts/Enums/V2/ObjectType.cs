namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    ///     ObjectType
    /// </summary>
    public enum ObjectType
    {
        /// <summary>
        ///     The unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        ///     The document
        /// </summary>
        Document = 1,

        /// <summary>
        ///     The folder
        /// </summary>
        Folder = 2,

        /// <summary>
        ///     The workspace
        /// </summary>
        Workspace = 3,

        /// <summary>
        ///     The shared space
        /// </summary>
        ShareSpace = 4,

        /// <summary>
        ///     The collaboration space
        /// </summary>
        CollaborationSpace = 5,
        /// <summary>
        /// Sync is 6. These numbers do not line up with ContainerType (ShareSpace is 4 here and 6
        /// there), so casting between the two by integer changes the meaning.
        /// </summary>
        Sync = 6
    }
}

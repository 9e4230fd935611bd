namespace ZentaNor.Rest.Client.Enums
{
    /// <summary>
    ///     NdDocumentType
    /// </summary>
    public enum NdDocumentType
    {
        /// <summary>
        ///     The folder
        /// </summary>
        Folder = 0,

        /// <summary>
        ///     The file
        /// </summary>
        File = 1,

        /// <summary>
        ///     The saved search
        /// </summary>
        SavedSearch = 2,

        /// <summary>
        ///     The filter
        /// </summary>
        Filter = 3,

        /// <summary>
        ///     The workspace
        /// </summary>
        Workspace = 4,

        /// <summary>
        ///     The collaboration space
        /// </summary>
        CollaborationSpace = 5
    }
}

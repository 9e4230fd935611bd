namespace ZentaNor.Rest
{
    /// <summary>
    /// Recent documents type
    /// </summary>
    public enum RecentDocumentType
    {
        /// <summary>
        /// All
        /// </summary>
        All = 0,

        /// <summary>
        /// Added
        /// </summary>
        Added = 1,

        /// <summary>
        /// Opened
        /// </summary>
        Opened = 2,

        /// <summary>
        /// Edited
        /// </summary>
        Edited = 3,
        /// <summary>
        /// Created and Viewed continue the numbering after Edited. New members go last so the
        /// stored numbers 0 to 5 keep their meaning.
        /// </summary>
        Created = 4,
        Viewed = 5
    }
}

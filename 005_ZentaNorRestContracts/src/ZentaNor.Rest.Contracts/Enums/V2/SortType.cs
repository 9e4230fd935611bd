namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    ///     SortType
    /// </summary>
    public enum SortType
    {
        /// <summary>
        ///     All
        /// </summary>
        All = 0,

        /// <summary>
        ///     Documents
        /// </summary>
        Documents = 1,

        /// <summary>
        ///     Email
        /// </summary>
        Email = 2
    }
}

namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    ///     SortingDirection
    /// </summary>
    public enum SortingDirection
    {
        /// <summary>
        ///     Ascending
        /// </summary>
        Ascending = 0,

        /// <summary>
        ///     Descending
        /// </summary>
        Descending = 1,

        /// <summary>
        ///     Ascending
        /// </summary>
        Asc = Ascending,
        /// <summary>
        /// Alias of Descending (1). Asc and Desc parse to the same values as the full names.
        /// </summary>
        Desc = Descending
    }
}

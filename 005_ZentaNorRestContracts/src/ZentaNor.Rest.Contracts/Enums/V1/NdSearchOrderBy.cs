namespace ZentaNor.Rest.Contracts.Enums.V1
{
    /// <summary>
    ///     NdSearchOrderBy
    /// </summary>
    public enum NdSearchOrderBy
    {
        /// <summary>
        ///     The relevance
        /// </summary>
        Relevance = 1,

        /// <summary>
        ///     The last modified
        /// </summary>
        LastModified = 2,

        /// <summary>
        ///     The name
        /// </summary>
        Name = 3,

        /// <summary>
        ///     The id
        /// </summary>
        Id = 4
    }
}

namespace ZentaNor.Rest.Contracts.Enums.V1
{
    /// <summary>
    ///     NdLookupOrderByType
    /// </summary>
    public enum NdLookupOrderByType
    {
        /// <summary>
        ///     The key
        /// </summary>
        [StringValue("key")]
        Key = 0,

        /// <summary>
        ///     The description
        /// </summary>
        [StringValue("description")]
        Description = 1,

        /// <summary>
        ///     The parent
        /// </summary>
        [StringValue("parent")]
        Parent = 2
    }
}

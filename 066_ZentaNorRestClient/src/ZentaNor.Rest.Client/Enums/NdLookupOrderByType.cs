namespace ZentaNor.Rest.Client.Enums
{
    /// <summary>
    ///     NdLookupOrderByType
    /// </summary>
    public enum NdLookupOrderByType
    {
        /// <summary>
        ///     The API's own order (no $orderby is sent)
        /// </summary>
        Default = 0
    }
}

namespace ZentaNor.Rest.Client.Enums
{
    /// <summary>
    ///     NdLookupColumnName: a column of a lookup table to select; the name is sent as it stands, in lower case
    /// </summary>
    public enum NdLookupColumnName
    {
        /// <summary>
        ///     Every column
        /// </summary>
        All = 0
    }
}

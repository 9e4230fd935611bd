namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    ///     FilterType
    /// </summary>
    public enum FilterType
    {
        /// <summary>
        ///     Include only
        /// </summary>
        IncludeOnly = 0,

        /// <summary>
        ///     Exclude
        /// </summary>
        Exclude = 1,

        /// <summary>
        ///     Exclude, Force
        /// </summary>
        ExcludeForce = 2,

        /// <summary>
        ///     Include only (the name the V2 lists take)
        /// </summary>
        Whitelist = 3,
        /// <summary>
        /// AnyMatch is 4 and the lower-case "and" is 5. Enum.Parse without ignoreCase accepts only
        /// "and".
        /// </summary>
        AnyMatch = 4,
        and = 5
    }
}

namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    ///     SourceType
    /// </summary>
    public enum SourceType
    {
        /// <summary>
        ///     The unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        ///     The system
        /// </summary>
        System = 1
    }
}

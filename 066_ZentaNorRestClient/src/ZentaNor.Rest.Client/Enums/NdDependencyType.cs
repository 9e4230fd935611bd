namespace ZentaNor.Rest.Client.Enums
{
    /// <summary>
    ///     NdDependencyType
    /// </summary>
    public enum NdDependencyType
    {
        /// <summary>
        ///     The none
        /// </summary>
        None = 0,

        /// <summary>
        ///     The default from
        /// </summary>
        DefaultFrom = 1,

        /// <summary>
        ///     The determined by
        /// </summary>
        DeterminedBy = 2
    }
}

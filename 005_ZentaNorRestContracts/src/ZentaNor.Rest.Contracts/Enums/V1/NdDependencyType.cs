namespace ZentaNor.Rest.Contracts.Enums.V1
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
        DeterminedBy = 2,

        /// <summary>
        ///     The child (its value is determined by another attribute)
        /// </summary>
        Child = DeterminedBy,
        SourceDetermined = 3
    }
}

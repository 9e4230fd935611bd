namespace ZentaNor.Rest.Contracts.Enums
{
    /// <summary>
    ///     Version scheme
    /// </summary>
    public enum VersionScheme
    {
        /// <summary>
        ///     The full version
        /// </summary>
        FullVersion = 0,

        /// <summary>
        ///     The subversion
        /// </summary>
        Subversion = 1,
        Natural = 2
    }
}

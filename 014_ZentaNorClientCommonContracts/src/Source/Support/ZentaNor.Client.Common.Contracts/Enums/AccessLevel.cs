namespace ZentaNor.Client.Common.Contracts.Enums
{
    /// <summary>
    /// Access level for new documents. Only for rest API calls
    /// </summary>
    /// <remarks>
    /// Need to be sorted according to use in the context\IncomingApiCommandParameters.cs
    /// <see cref="RestApiCommands.V1.GenericResultParametersReader.GetAccessLevel"/>
    /// Audit
    /// _________
    /// Visit-Edit-Share-Assign
    /// Visit-Edit-Share
    /// Visit-Edit
    /// Visit-Share
    /// Visit
    /// </remarks>
    public enum AccessLevel
    {
        /// <summary>
        /// Ordered from most to fewest rights, with VESA at 0. The remarks tie this order to its
        /// readers, so the values must not be renumbered.
        /// </summary>
        VESA = 0,
        VES = 1,
        VE = 2,
        VS = 3,
        V = 4,

        /// <summary>
        /// For folders only. For documents is folder default value
        /// </summary>
        NoAccess = 5,

        /// <summary>
        /// For setting combo on TodoOptions
        /// </summary>
        CabinetDefault = 6,
        Custom = 7
    }
}

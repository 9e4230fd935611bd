namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    ///     AttacmentType
    /// </summary>
    public enum AttacmentType
    {
        /// <summary>
        ///     The undefined
        /// </summary>
        Undefined = 0,

        /// <summary>
        ///     The email
        /// </summary>
        Email = 1,

        /// <summary>
        ///     The document
        /// </summary>
        Document = 2,

        /// <summary>
        ///     The version
        /// </summary>
        Version = 3
    }
}

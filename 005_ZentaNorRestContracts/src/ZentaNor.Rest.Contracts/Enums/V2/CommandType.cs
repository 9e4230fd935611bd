namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    ///     CommandType
    /// </summary>
    public enum CommandType
    {
        /// <summary>
        ///     No Operation
        /// </summary>
        NoOp = 0,

        /// <summary>
        ///     The file
        /// </summary>
        File = 1,

        /// <summary>
        ///     The unfile
        /// </summary>
        Unfile = 2,

        /// <summary>
        ///     The move
        /// </summary>
        Move = 3,

        /// <summary>
        ///     The copy
        /// </summary>
        Copy = 4,

        /// <summary>
        ///     Re-keys the attribute.
        /// </summary>
        ReKeyAttribute = 5
    }
}

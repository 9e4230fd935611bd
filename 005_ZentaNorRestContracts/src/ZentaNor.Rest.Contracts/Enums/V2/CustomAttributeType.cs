namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    ///     CustomAttributeType
    /// </summary>
    public enum CustomAttributeType
    {
        /// <summary>
        ///     The text
        /// </summary>
        Text = 0,

        /// <summary>
        ///     The numeric
        /// </summary>
        Numeric = 1,

        /// <summary>
        ///     The date
        /// </summary>
        Date = 2,

        /// <summary>
        ///     The note
        /// </summary>
        Note = 3,

        /// <summary>
        /// The notes
        /// </summary>
        Notes = 3,

        /// <summary>
        ///     The boolean
        /// </summary>
        Boolean = 4,

        /// <summary>
        ///     The bit
        /// </summary>
        Bit = 4,
        /// <summary>
        /// Note and Notes share 3, and Boolean and Bit share 4, so ToString may give either name.
        /// System is 5.
        /// </summary>
        System = 5
    }
}

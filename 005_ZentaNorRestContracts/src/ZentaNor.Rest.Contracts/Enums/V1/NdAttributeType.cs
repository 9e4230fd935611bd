namespace ZentaNor.Rest.Contracts.Enums.V1
{
    /// <summary>
    ///     NdAttributeType
    /// </summary>
    public enum NdAttributeType
    {
        /// <summary>
        ///     The numeric
        /// </summary>
        Numeric = 1,

        /// <summary>
        ///     The text
        /// </summary>
        Text = 2,

        /// <summary>
        ///     The date
        /// </summary>
        Date = 3,

        /// <summary>
        ///     The notes
        /// </summary>
        Note = 4,

        /// <summary>
        ///     The date
        /// </summary>
        DateTime = Date,

        /// <summary>
        ///     The long text
        /// </summary>
        LongText = Note,
        /// <summary>
        /// Value 5, after Note. No member is 0, so default(NdAttributeType) has no name.
        /// </summary>
        Large = 5
    }
}

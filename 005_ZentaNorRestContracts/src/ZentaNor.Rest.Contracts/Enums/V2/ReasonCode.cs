namespace ZentaNor.Rest.Contracts.Enums.V2
{
    /// <summary>
    /// ReasonCode
    /// </summary>
    public enum ReasonCode
    {
        /// <summary>
        /// Zero, so an unset reason reads as NotDefined.
        /// </summary>
        NotDefined = 0,
        AllowedByDefault = 1,
        PolicyMatch = 2,

        /// <summary>
        /// The DLP: DLP Repository Admin set to Off.
        /// </summary>
        DlpDisabledNoCheck = 3
    }
}

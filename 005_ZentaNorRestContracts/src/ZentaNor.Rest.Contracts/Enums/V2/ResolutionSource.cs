/*
 * Where a value was resolved from: Unknown is 0, then Document through EnvelopTemplate count 1 to
 * 5.
 */
namespace ZentaNor.Rest.Contracts.Enums.V2
{
    public enum ResolutionSource
    {
        /// <summary>
        ///     The unknown
        /// </summary>
        Unknown = 0,
        Document,
        LookupTable,
        CabinetDefault,
        Cabinet,
        EnvelopTemplate
    }
}

/*
 * Identifies which API generation a request targets.
 */
namespace ZentaNor.Rest.Contracts.Enums
{
    public enum ApiVersion
    {
        V1 = 0,
        V2 = 1,
        NdThreadV2 = 2,
        V3 = 3,
        Undefined = 4,
        /// <summary>
        /// These are aliases, so v1 equals V1 and Version2_0 equals NdThreadV2.
        /// </summary>
        v1 = V1,
        Version2_0 = NdThreadV2
    }
}

/*
 * Names HTTP status codes to be used alongside the standard set.
 */
namespace ZentaNor.Rest.Contracts.Enums
{
    public enum AdditionalHttpStatusCodes
    {
        /// <summary>
        /// 429 is the standard code for rate limiting.
        /// </summary>
        TooManyRequests = 429
    }
}

/*
 * Gives HTTP status 429 an enum name so response codes can be compared against it.
 */
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using ZentaNor.Rest.Client.Security;

namespace ZentaNor.Rest.Client
{
    public enum AdditionalHttpStatusCodes
    {
        TooManyRequests = 429,
    }
}

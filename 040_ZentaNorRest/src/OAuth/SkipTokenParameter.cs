/*
 * Wraps a token string as the "skiptoken" request parameter and passes the value to the base
 * unchanged.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V2.Parameters
{
    public class SkipTokenParameter: RequestParameter<string>
    {
        public SkipTokenParameter(string token) : base("skiptoken", token, true)
        {
        }
    }
}

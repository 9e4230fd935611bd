/*
 * Sends the paging token under "$skiptoken", passed through unchanged.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class SkipTokenParameter : RequestParameter<string>
    {
        public SkipTokenParameter(string value) : base("$skiptoken", value, false) { }
    }
}

/*
 * Sends a string under the name "id", passed through unchanged.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class IdParameter: RequestParameter<string>
    {
        public IdParameter(string value) : base("id", value, false) { }
    }
}

/*
 * Wraps a string as the "name" request parameter and passes the value through unchanged.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V2.Parameters
{
    public class NameParameter : RequestParameter<string>
    {
        public NameParameter(string value) : base("name", value, false)
        {
        }
    }
}

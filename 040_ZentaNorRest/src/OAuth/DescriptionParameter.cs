/*
 * Wraps a string as the "description" request parameter and passes the value through unchanged.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V2.Parameters
{
    public class DescriptionParameter : RequestParameter<string>
    {
        public DescriptionParameter(string value) : base("description", value, false)
        {
        }
    }
}

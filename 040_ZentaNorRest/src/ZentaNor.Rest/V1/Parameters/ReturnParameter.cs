/*
 * Sends the return request parameter, which is null until SetValue sets it.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class ReturnParameter : RequestParameter<string>
    {
        public ReturnParameter() : base("return", null)
        {
        }

        public ReturnParameter SetValue(bool returnInfo)
        {
            // True asks for "full"; false sets an empty string, not null.
            Value = returnInfo ? "full" : string.Empty;
            return this;
        }
    }
}

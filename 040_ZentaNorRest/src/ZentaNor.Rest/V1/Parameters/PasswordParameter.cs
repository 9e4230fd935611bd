/*
 * Sends the string given to the constructor as the password request parameter.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class PasswordParameter : RequestParameter<string>
    {
        public PasswordParameter(string value) : base("password", value)
        {
        }
    }
}

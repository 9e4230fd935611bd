/*
 * Starts the "token" parameter with a null value. SetValue assigns the token later and returns the
 * instance for chaining.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest
{
    public class TokenParameter: RequestParameter<string>
    {
        public TokenParameter() : base("token", null, false)
        {

        }
        public TokenParameter SetValue(string token)
        {
            Value = token;
            return this;
        }
    }
}

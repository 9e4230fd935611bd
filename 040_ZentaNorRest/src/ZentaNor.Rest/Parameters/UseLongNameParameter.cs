using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    /// <summary>
    /// Sends the boolean under "useLongName", passed through unchanged.
    /// </summary>
    public class UseLongNameParameter: RequestParameter<bool>
    {
        public UseLongNameParameter(bool value) : base("useLongName", value, false) { }
    }
}

using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    /// <summary>
    /// Sends the integer under "version", passed through unchanged.
    /// </summary>
    public class VersionParameter : RequestParameter<int>
    {
        public VersionParameter(int value) : base("version", value, false) { }
    }
}

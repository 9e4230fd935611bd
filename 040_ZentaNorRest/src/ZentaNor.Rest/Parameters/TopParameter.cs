using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    /// <summary>
    /// Sends "$top", passing true as the flag argument, unlike most parameters.
    /// </summary>
    public class TopParameter: RequestParameter<int>
    {
        public TopParameter(int value) : base("$top", value, true) { }
    }
}

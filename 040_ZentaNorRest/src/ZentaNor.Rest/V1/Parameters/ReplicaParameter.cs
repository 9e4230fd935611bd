/*
 * Sends the string given to the constructor as the replica request parameter.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class ReplicaParameter : RequestParameter<string>
    {
        public ReplicaParameter(string value) : base("replica", value)
        {
        }
    }
}

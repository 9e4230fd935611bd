/*
 * Sends the boolean given to the constructor as the lock request parameter.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class LockParameter : RequestParameter<bool>
    {
        public LockParameter(bool value) : base("lock", value)
        {
        }
    }
}

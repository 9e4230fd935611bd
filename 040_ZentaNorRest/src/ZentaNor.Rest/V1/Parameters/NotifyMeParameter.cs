/*
 * Sends the boolean given to the constructor as the notifyMe request parameter.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class NotifyMeParameter : RequestParameter<bool>
    {
        public NotifyMeParameter(bool value) : base("notifyMe", value)
        {
        }
    }
}

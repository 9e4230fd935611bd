/*
 * A "destination" parameter whose isEncoded flag defaults to true, unlike most parameters here.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class DestinationParameter : RequestParameter<string>
    {
        public DestinationParameter(string value, bool isEncoded = true) 
            : base("destination", value, isEncoded) {}
    }
}

/*
 * Sends a ContainerOptions value as the "options" parameter, converted to its ToString text once
 * at construction.
 */
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V2.Parameters
{
    public class OptionParameter : RequestParameter<string>
    {
        public OptionParameter(ContainerOptions value) : base("options", value.ToString(), false)
        {
        }
    }
}

// Stand-in for Enterprise Library's ConfigurationElementTypeAttribute and CustomCallHandlerData
// (Microsoft.Practices.EnterpriseLibrary.Common.Configuration): they name the configuration element of a custom provider,
// such as a call handler; no configuration is read here, so they only mark the class.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class ConfigurationElementTypeAttribute : Attribute
    {
        public ConfigurationElementTypeAttribute(Type configurationType)
        {
            ConfigurationType = configurationType;
        }

        public Type ConfigurationType { get; }
    }

    /// <summary>The configuration element of a custom call handler.</summary>
    public class CustomCallHandlerData
    {
    }
}

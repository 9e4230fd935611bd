// Stand-in for Enterprise Library's configuration source (Microsoft.Practices.EnterpriseLibrary.Common.Configuration).
// No block settings are read from the configuration file here: the block factories that take a source (LogWriterFactory,
// ExceptionPolicyFactory) build the blocks' plain set-up, as their files describe.
namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public interface IConfigurationSource
    {
    }

    public static class ConfigurationSourceFactory
    {
        /// <summary>The source of the running application's configuration.</summary>
        public static IConfigurationSource Create() => new SystemConfigurationSource();
    }

    public class SystemConfigurationSource : IConfigurationSource
    {
    }
}

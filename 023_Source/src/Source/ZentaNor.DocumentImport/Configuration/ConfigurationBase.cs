/*
 * Base for configuration sections, with an overridable hook that fills defaults after binding.
 */
namespace ZentaNor.DocumentImport.Configuration
{
    internal abstract class ConfigurationBase
    {
        public virtual void SetDefaultValuesIfNeeded()
        {
        }
    }
}

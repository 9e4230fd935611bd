// Stand-in for Enterprise Library's ValidationSettings (Microsoft.Practices.EnterpriseLibrary.Validation.Configuration). Files
// of the suite import this namespace; no validation rules are read from configuration here, so only the section's name stands.
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Configuration
{
    public static class ValidationSettings
    {
        public const string SectionName = "validation";
    }
}

/*
 * Settings for building the REST client; only ProductVersion is read-only, and the other three can
 * be set.
 */
namespace ZentaNor.DocumentImport.Contracts.Interfaces
{
    public interface IRestClientConfiguration
    {
        string HostUriFormat { get; set; }

        string ProductName { get; set; }

        string ProductVersion { get; }

        int IndexPriority { get; set; }
    }
}

/*
 * REST client settings. The product version always comes from the running assembly and can't be
 * set by configuration.
 */
using System.Reflection;
using ZentaNor.DocumentImport.Contracts.Interfaces;

namespace ZentaNor.DocumentImport.Configuration
{
    [ConfigurationSectionName("RestClient")]
    internal class RestClientConfiguration : ConfigurationBase, IRestClientConfiguration
    {
        public string HostUriFormat { get; set; } = "https://upload.{0}/";

        public string ProductName { get; set; } = "DocumentImport";

        /// <summary>
        /// Get-only, so configuration binding leaves this value untouched.
        /// </summary>
        public string ProductVersion { get; } = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public int IndexPriority { get; set; } = 160;
    }
}

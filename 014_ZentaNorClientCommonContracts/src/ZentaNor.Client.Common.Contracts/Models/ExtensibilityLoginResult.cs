using System.Linq;
using ZentaNor.Client.COM;

namespace ZentaNor.Client.Common.Contracts.Models
{
    /// <summary>
    /// Class that represents successful login data.
    /// </summary>
    public class ExtensibilityLoginResult
    {
        /// <summary>
        /// Gets or sets client id.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// Gets or sets client secret.
        /// </summary>
        public string ClientSecret { get; set; }

        /// <summary>
        /// Gets or sets extensibility login result from authorization service.
        /// </summary>
        public ExtensibilityResult Result { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether there is an offline access.
        /// </summary>
        public bool IsOffline { get; set; }

        /// <summary>
        /// Initialize result data.
        /// </summary>
        /// <param name="clientId">Client Id</param>
        /// <param name="clientSecret">Client Secret</param>
        /// <param name="result">Extensibility login result.</param>
        /// <param name="isOffline">value indicating whether there is an offline access.</param>
        public void InitializeResult(string clientId, string clientSecret, ExtensibilityResult result, bool isOffline)
        {
            // All four values are replaced in one call, so credentials from an earlier login are
            // never left paired with a newer result. The class has no DataContract attribute, so
            // its members are not chosen for data-contract serialization the way the other models'
            // members are.
            this.ClientId = clientId;
            this.ClientSecret = clientSecret;
            this.Result = result;
            this.IsOffline = isOffline;
        }
    }
}

/*
 * Holds one host's names, service region and client credentials, and is marked Serializable.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [Serializable]
    public class HostInfo
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }
        public string ServiceRegion { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        /// <summary>
        /// A string, not a bool.
        /// </summary>
        public string IsInternal { get; set; }
    }
}

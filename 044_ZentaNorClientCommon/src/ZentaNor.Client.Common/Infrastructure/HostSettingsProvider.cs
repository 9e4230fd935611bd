namespace ZentaNor.Client.Common.Infrastructure
{
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Client.Common.Contracts.Models;
    using ZentaNor.Rest.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// HostSettingsProvider
    /// </summary>
    public class HostSettingsProvider : IHostSettingsProvider
    {
        /// <summary>
        /// The host settings
        /// </summary>
        private readonly IHostSettings hostSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="HostSettingsProvider"/> class.
        /// </summary>
        /// <param name="hostSettings">The host settings.</param>
        /// <param name="proxySettings">The proxy settings.</param>
        /// <param name="hostInfoCollection">The host information collection.</param>
        public HostSettingsProvider(
            IHostSettings hostSettings, IProxySettings proxySettings, HostInfoCollection hostInfoCollection)
        {
            this.hostSettings = hostSettings;
            this.ProxySettings = proxySettings;

            // IsInternal is a string. bool.Parse accepts only "true" or "false", ignoring case,
            // and throws otherwise, including on null. The filter runs once, so later changes to
            // ShowInternalHosts are not seen.
            this.HostSettings = hostSettings.ShowInternalHosts
                                    ? hostInfoCollection.ToList()
                                    : hostInfoCollection.Where(i => !bool.Parse(i.IsInternal)).ToList();
        }

        /// <summary>
        /// Gets the current settings.
        /// </summary>
        /// <returns>The current host information.</returns>
        public HostInfo GetCurrentSettings()
        {
            var hostName = this.hostSettings.Host;

            // SingleOrDefault throws if two hosts share a name ignoring case. With no match the
            // first host is used, and First throws when the list is empty.
            return this.HostSettings.SingleOrDefault(info => info.Name.Equals(hostName, StringComparison.OrdinalIgnoreCase)) ?? this.HostSettings.First();
        }

        /// <summary>
        /// Gets or sets the host settings.
        /// </summary>
        /// <value>
        /// The host settings.
        /// </value>
        public IList<HostInfo> HostSettings { get; set; }

        /// <summary>
        /// Gets or sets the proxy settings.
        /// </summary>
        /// <value>
        /// The proxy settings.
        /// </value>
        public IProxySettings ProxySettings { get; set; }
    }
}

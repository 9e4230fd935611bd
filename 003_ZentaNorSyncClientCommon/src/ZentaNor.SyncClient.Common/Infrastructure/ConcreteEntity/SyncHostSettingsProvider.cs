/*
 * Chooses the host entry whose name matches the configured host, ignoring case, and keeps proxy
 * settings alongside it. The HostSettings list is not filled by the constructor, so it must be
 * assigned before GetCurrentSettings is called.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class SyncHostSettingsProvider : IHostSettingsProvider
    {
        private readonly IHostSettings hostSettings;

        public SyncHostSettingsProvider(IHostSettings hostSettings, IProxySettings proxySettings)
        {
            this.hostSettings = hostSettings;
            ProxySettings = proxySettings;
        }

        public IList<HostInfo> HostSettings { get; set; }
        public IProxySettings ProxySettings { get; set; }

        public HostInfo GetCurrentSettings()
        {
            var hostName = hostSettings.Host;
            // Two entries whose names differ only by case make SingleOrDefault throw. With no
            // match, the first entry is used, and an empty list makes First throw.
            return HostSettings.SingleOrDefault(info => info.Name.Equals(hostName, StringComparison.OrdinalIgnoreCase))
                   ?? HostSettings.First();
        }
    }
}

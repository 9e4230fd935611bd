/*
 * Holds settable host list and proxy settings, and declares a lookup that returns one HostInfo as
 * the current settings.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface ISyncHostSettingsProvider
    {
        IList<HostInfo> HostSettings { get; set; }
        IProxySettings ProxySettings { get; set; }

        HostInfo GetCurrentSettings();
    }
}

/*
 * Returns the current host entry, and exposes a settable list of host entries and settable proxy
 * settings.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IHostSettingsProvider
{
    HostInfo GetCurrentSettings();
    IList<HostInfo> HostSettings { get; set; }
    IProxySettings ProxySettings { get; set; }
}

/*
 * Exposes the host settings collection, proxy settings and the current host info.
 */
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IHostSettingsProvider
    {
        HostInfo GetCurrentSettings();

        HostInfoCollection HostSettings { get; set; }

        IProxySettings ProxySettings { get; set; }
    }
}

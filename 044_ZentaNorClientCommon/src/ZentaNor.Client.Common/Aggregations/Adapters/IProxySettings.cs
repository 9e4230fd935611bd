/*
 * Adds proxy settings to IBaseSettings: a ProxyOptions choice, a host string and an int port.
 */
using ZentaNor.Rest.Client.Enums;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IProxySettings : IBaseSettings
    {
        ProxyOptions ProxyOptionSetting { get; set; }

        string ProxyHost { get; set; }

        int ProxyPort { get; set; }
    }
}

/*
 * Extension methods that turn a stored proxy model into REST client proxy settings and compute a
 * hash of the proxy choice. NotUseProxy maps to no proxy. UseCustomProxy maps to a manual HTTP
 * proxy at host and port, and throws ArgumentException when the host name is not recognized. Any
 * other option falls back to the client's default settings. The hash combines only the option and,
 * for custom proxies, the host; the port is not part of it, so two custom proxies differing only
 * by port hash the same.
 */
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.SyncService.Properties;
using System;
using NdProxySettings = ZentaNor.Rest.Client.DTO.ProxySettings;

namespace ZentaNor.LDService.SyncService.Infrastructure
{
    public static class ProxyHelper
    {
        public static NdProxySettings ConvertProxySettings(this ProxyModel proxySettings)
        {
            if (proxySettings.ProxyOption == ServiceProxyOptions.NotUseProxy)
            {
                return new NdProxySettings {ProxyOption = ZentaNor.Rest.Client.Enums.ProxyOptions.NoProxy};
            }

            if (proxySettings.ProxyOption == ServiceProxyOptions.UseCustomProxy)
            {
                if (Uri.CheckHostName(proxySettings.ProxyHost) != UriHostNameType.Unknown)
                {
                    return new NdProxySettings
                    {
                        ProxyOption = ZentaNor.Rest.Client.Enums.ProxyOptions.Manual,
                        Address = new UriBuilder(Uri.UriSchemeHttp, proxySettings.ProxyHost, proxySettings.ProxyPort).Uri
                    };
                }

                throw new ArgumentException(Resource.ProxyHostNameIsNotValid);
            }

            return NdProxySettings.DefaultSettings;
        }

        public static int GetProxyHash(this ProxyModel proxySettings)
        {
            if (proxySettings.ProxyOption == ServiceProxyOptions.UseDefaultProxy
                || proxySettings.ProxyOption == ServiceProxyOptions.NotUseProxy)
            {
                return proxySettings.ProxyOption.GetHashCode();
            }
            else
            {
                // XOR of the host and option hashes.
                return proxySettings.ProxyHost.GetHashCode() ^ proxySettings.ProxyOption.GetHashCode();
            }
        }
    }
}

/*
 * Turns stored proxy preferences into proxy settings objects and applies them to the process
 * through WinINet. A manual host and port become an http URI.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    using System;
    using ZentaNor.IoC.Interfaces;
    using ZentaNor.Rest.Contracts;
    using ZentaNor.Rest.Infrastructure.Proxy;

    public static class ProxyHelper
    {
        private static string GetProxySafeString(Uri proxyAddress)
        {
            if (proxyAddress == null)
            {
                throw new ArgumentException("proxyAddress can't be null");
            }
            // we want to clear '/' no matter it is a direct request to '/'
            return proxyAddress.ToString().TrimEnd('/');
        }

        /// <summary>
        /// Changes the caller's settings object in place, so the fallback to system settings stays
        /// in it.
        /// </summary>
        private static void SetProxySettingsToDefault(IProxySettings proxy)
        {
            proxy.ProxyOptionSetting = ProxyOptions.SystemSettings;
            proxy.ProxyPort = 0;
            proxy.ProxyHost = string.Empty;
        }

        public static ProxySettings ConvertProxySettings(IProxySettings proxy)
        {
            Uri address = null;

            // Only manual mode yields an address; every other mode returns a null Address.
            if (proxy.ProxyOptionSetting == ProxyOptions.ManualSettings)
            {
                try
                {
                    if (IsHostNameValid(proxy.ProxyHost))
                    {
                        var uriBuilder = new UriBuilder(Uri.UriSchemeHttp, proxy.ProxyHost, proxy.ProxyPort);
                        address = uriBuilder.Uri;
                    }
                    else
                    {
                        // The input is reset, so the returned ProxyOption becomes SystemSettings
                        // rather than manual with no address.
                        SetProxySettingsToDefault(proxy);
                    }
                }
                catch (Exception)
                {
                    // An out-of-range port makes UriBuilder throw, which ends up here.
                    address = null;
                    SetProxySettingsToDefault(proxy);
                }
            }

            return new ProxySettings
            {
                ProxyOption = proxy.ProxyOptionSetting,
                Address = address
            };
        }

        /// <summary>
        /// Leaves its input unchanged and catches nothing, so an invalid host gives a Manual option
        /// with a null Address.
        /// </summary>
        public static Rest.Client.DTO.ProxySettings ConvertProxySettings(Interfaces.IProxySettings proxy)
        {
            return new Rest.Client.DTO.ProxySettings
            {
                ProxyOption = proxy.ProxyOptionSetting,
                Address = proxy.ProxyOptionSetting == Rest.Client.Enums.ProxyOptions.Manual && IsHostNameValid(proxy.ProxyHost)
                    ? new UriBuilder(Uri.UriSchemeHttp, proxy.ProxyHost, proxy.ProxyPort).Uri
                    : null
            };
        }

        /// <summary>
        /// Accepts any host type above Unknown, such as DNS names and IPv4 or IPv6 addresses; an
        /// empty string is Unknown.
        /// </summary>
        public static bool IsHostNameValid(string proxyHost) => Uri.CheckHostName(proxyHost) > UriHostNameType.Unknown;

        public static void SetProxyForProcess(IInjectionContainer injectionContainer)
        {
            if (injectionContainer.IsTypeRegistered<IProxySettings>())
            {
                var proxy = injectionContainer.Resolve<IProxySettings>();
                var newMapping = ConvertProxySettings(proxy);

                // Invalid manual hosts were already reset to system settings, so a manual result
                // here always carries an address.
                if (newMapping.ProxyOption == ProxyOptions.ManualSettings)
                {
                    WinINet.SetConnectionProxy(false, GetProxySafeString(newMapping.Address), true);
                }
                else if (newMapping.ProxyOption == ProxyOptions.NoProxy)
                {
                    WinINet.SetConnectionProxy(false, null, false);
                }
                else
                {
                    WinINet.RestoreSystemProxy();
                }
            }
        }
    }
}

/*
 * Holds the proxy choice and, for manual configuration, its address, and turns them into an
 * IWebProxy for the HTTP handler. Equality and hashing cover both values, so equal settings
 * produce equal hashes and can serve as a cache key, as the OAuth client provider does.
 */
using System;
using System.Net;
using ZentaNor.Rest.Contracts;

namespace ZentaNor.Rest.Infrastructure.Proxy
{
    /// <summary>Proxy the REST clients go through.</summary>
    public class ProxySettings
    {
        public ProxyOptions ProxyOption { get; set; }

        public Uri Address { get; set; }

        public override int GetHashCode()
        {
            // With no address the hash is the option's hash alone; otherwise it is XORed with the
            // address hash.
            return Address == null
                ? ProxyOption.GetHashCode()
                : ProxyOption.GetHashCode() ^ Address.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is ProxySettings other && other.ProxyOption == ProxyOption && Equals(other.Address, Address);
        }

        public static IWebProxy GetWebProxyFromSettings(ProxySettings settings)
        {
            // Null settings are treated as SystemSettings, and so is any option not handled below.
            switch (settings?.ProxyOption ?? ProxyOptions.SystemSettings)
            {
                case ProxyOptions.NoProxy:
                    return null;

                case ProxyOptions.ManualSettings:
                    // Manual settings use Address as the proxy and send the process's default
                    // credentials to it.
                    return new WebProxy(settings.Address) { Credentials = CredentialCache.DefaultCredentials };

                default:
                    // The system proxy also gets the default credentials so that authenticating
                    // proxies accept the requests.
                    var webProxy = WebRequest.GetSystemWebProxy();
                    webProxy.Credentials = CredentialCache.DefaultCredentials;
                    return webProxy;
            }
        }
    }
}

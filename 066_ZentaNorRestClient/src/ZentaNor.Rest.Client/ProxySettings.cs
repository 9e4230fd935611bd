/*
 * Holds a proxy choice and turns it into what an HttpClient needs. GetWebProxyFromSettings builds
 * an IWebProxy from the option, and GetProxyHandler wraps that proxy in a new HttpClientHandler.
 * DefaultSettings returns one lazily created Automatic instance shared by all callers. Because its
 * properties are settable, changing them affects every later user of the default.
 */
using System;
using System.Net;
using System.Net.Http;
using ZentaNor.Rest.Client.Enums;

namespace ZentaNor.Rest.Client.DTO
{
    public class ProxySettings
    {
        private static readonly Lazy<ProxySettings> defaultProxySettingLazy =
            new Lazy<ProxySettings>(() => new ProxySettings
            {
                ProxyOption = ProxyOptions.Automatic
            });

        public ProxyOptions ProxyOption { get; set; }
        public Uri Address { get; set; }

        public static ProxySettings DefaultSettings => defaultProxySettingLazy.Value;

        public override int GetHashCode()
        {
            // Without an address only the option's hash is used. Otherwise it is XORed with the
            // address hash.
            return Address == null
                ? ProxyOption.GetHashCode()
                : ProxyOption.GetHashCode() ^ Address.GetHashCode();
        }

        public static IWebProxy GetWebProxyFromSettings(ProxySettings settings)
        {
            IWebProxy webProxy;

            switch (settings.ProxyOption)
            {
                // A WebProxy built with no address sends requests directly.
                case ProxyOptions.NoProxy:
                    webProxy = new WebProxy();
                    break;

                case ProxyOptions.Automatic:
                    // Uses the system proxy configuration and sends the current user's default
                    // credentials to it.
                    webProxy = WebRequest.GetSystemWebProxy();
                    webProxy.Credentials = CredentialCache.DefaultCredentials;
                    break;

                case ProxyOptions.Manual:
                    // Uses Address as the proxy and also sends the current user's default
                    // credentials.
                    webProxy = new WebProxy(settings.Address);
                    webProxy.Credentials = CredentialCache.DefaultCredentials;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
            return webProxy;
        }

        public static HttpClientHandler GetProxyHandler(IWebProxy webProxy)
        {
            var cookies = new CookieContainer();

            // Each call creates its own cookie container, so cookies are not shared between
            // handlers. Passing null turns proxy use off. Redirects are not followed, so callers
            // receive 3xx responses themselves.
            return new HttpClientHandler()
            {
                CookieContainer = cookies,
                UseCookies = true,
                UseDefaultCredentials = false,
                Proxy = webProxy,
                UseProxy = webProxy != null,
                AllowAutoRedirect = false
            };
        }
    }
}

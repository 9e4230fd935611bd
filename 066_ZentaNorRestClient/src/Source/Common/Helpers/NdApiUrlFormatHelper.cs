/*
 * Builds HTTPS base addresses for the API from a host name by adding an api. prefix and a v1
 * segment. It can also strip that prefix from a base URI to get the host back.
 */
using System;

namespace ZentaNor.Rest.Client.Helpers
{
    public static class NdApiUrlFormatHelper
    {
        private const int SUPPORTED_API_VERSION = 1;
        private const string BASE_URI_API_PREFIX = "api.";
        private const string BASE_URI_FORMAT_STRING = "https://{0}{1}/v{2}/";
        private const string HOST_URI_FORMAT_STRING = "https://{0}{1}/";

        public static Uri GetApiUriForHost(string host)
        {
            return new Uri(GetApiUrlForHost(host));
        }

        public static string GetApiUrlForHost(string host)
        {
            return string.Format(BASE_URI_FORMAT_STRING, BASE_URI_API_PREFIX, host, SUPPORTED_API_VERSION);
        }

        /// <summary>
        /// Address of the API of a host; a host given with its scheme (http://name:port) is called as it is.
        /// </summary>
        public static string GetUrlForHost(string host, bool useApiPrefix = true, bool withVersion = true)
        {
            var url = host.Contains(Uri.SchemeDelimiter)
                ? new Uri(host).GetLeftPart(UriPartial.Authority) + "/"
                : string.Format(HOST_URI_FORMAT_STRING, useApiPrefix ? BASE_URI_API_PREFIX : string.Empty, host);
            return withVersion ? url + "v" + SUPPORTED_API_VERSION + "/" : url;
        }

        public static string GetApiHostForUri(Uri baseUri)
        {
            var host = baseUri.Host;
            // The check ignores case, so API.example.com yields example.com; hosts without the
            // prefix come back unchanged.
            if (!host.StartsWith(BASE_URI_API_PREFIX, StringComparison.OrdinalIgnoreCase))
            {
                return host;
            }
            return host.Substring(BASE_URI_API_PREFIX.Length);
        }
    }
}

using System;

namespace ZentaNor.Rest.Client.Helpers
{
    public static class NdApiUrlFormatHelper
    {
        private const int SUPPORTED_API_VERSION = 1;
        private const string BASE_URI_API_PREFIX = "api.";
        private const string BASE_URI_FORMAT_STRING = "https://{0}{1}/v{2}/";

        public static Uri GetApiUriForHost(string host)
        {
            return new Uri(GetApiUrlForHost(host));
        }

        public static string GetApiUrlForHost(string host)
        {
            return string.Format(BASE_URI_FORMAT_STRING, BASE_URI_API_PREFIX, host, SUPPORTED_API_VERSION);
        }

        public static string GetApiHostForUri(Uri baseUri)
        {
            var host = baseUri.Host;
            if (!host.StartsWith(BASE_URI_API_PREFIX, StringComparison.OrdinalIgnoreCase))
            {
                return host;
            }
            return host.Substring(BASE_URI_API_PREFIX.Length);
        }
    }
}

using System;
using EnsureThat;
using ZentaNor.LDService.Common.Annotations;

namespace ZentaNor.LDService.Common.Helpers
{
    public static class DashboardUriHelper
    {
        /// <summary>
        /// Resolved once, on first use; a DNS lookup of an empty name returns the local host's
        /// name.
        /// </summary>
        private static readonly Lazy<string> hostNameLazy = new Lazy<string>(() => System.Net.Dns.GetHostEntry(string.Empty).HostName);
        private const string DashboardUriFormat = "http://+:{0}/";
        private const string AnyPort = "+";

        public static string GetDashboardUri(int port)
        {
            return string.Format(DashboardUriFormat, port);
        }

        public static int GetDashboardPort([NotNullOrWhiteSpace] string dashboardUri)
        {
            EnsureArg.IsNotNullOrWhiteSpace(dashboardUri);
            // The host name is substituted before parsing so that Uri gets an ordinary host to
            // parse.
            return new Uri(GetDashboardLocalUri(dashboardUri)).Port;
        }

        public static string GetDashboardLocalUri(int port)
        {
            return GetDashboardUri(port).Replace(AnyPort, hostNameLazy.Value);
        }

        public static string GetDashboardLocalUri(string dashboardUri)
        {
            return dashboardUri.Replace(AnyPort, hostNameLazy.Value);
        }
    }
}

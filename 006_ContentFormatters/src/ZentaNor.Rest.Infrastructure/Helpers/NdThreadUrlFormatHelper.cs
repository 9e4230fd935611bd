using ZentaNor.Rest.Infrastructure.Helpers.Interfaces;

namespace ZentaNor.Rest.Infrastructure.Helpers
{
    /// <summary>The ndThread services (document preview) answer on the host name of the API under their own prefix.</summary>
    public class NdThreadUrlFormatHelper : INdThreadUrlFormatHelper
    {
        private const string NdThreadHostPrefix = "ndthread.";

        public bool DetermineCurrentHostPrefix(string hostName, out string hostPrefix)
        {
            // Every non-blank host gets the same prefix. ClientProvider joins it to the host name,
            // e.g. "ndthread." plus "h" gives "ndthread.h".
            hostPrefix = string.IsNullOrWhiteSpace(hostName) ? null : NdThreadHostPrefix;
            return hostPrefix != null;
        }
    }
}

// Stand-in for Nancy 2.x: a Url made from a string ("https://host:port/path?query") and whether it is secure.
using System;

namespace Nancy
{
    public partial class Url
    {
        public Url()
        {
        }

        public Url(string url)
        {
            var uri = new Uri(url);
            Scheme = uri.Scheme;
            HostName = uri.Host;
            Port = uri.IsDefaultPort ? (int?)null : uri.Port;
            Path = uri.AbsolutePath;
            Query = uri.Query;
        }

        public bool IsSecure => string.Equals(Scheme, "https", StringComparison.OrdinalIgnoreCase);
    }
}

/*
 * Serializable record of a host name with its client identifier and credential, kept in an
 * unextended Collection.
 */
using System.Collections.ObjectModel;

namespace ZentaNor.Client.Common.Models
{
    [System.Serializable]
    public class HostInfo
    {
        public string Name { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }

    public class HostInfoCollection : Collection<HostInfo>
    {
    }
}

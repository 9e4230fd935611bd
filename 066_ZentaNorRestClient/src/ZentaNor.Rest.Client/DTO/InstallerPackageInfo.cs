/*
 * Holds an installer package's id, version and url as strings, each bound through its data
 * contract key of the same name.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class InstallerPackageInfo
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "version")]
        public string Version { get; set; }

        [DataMember(Name = "url")]
        public string Url { get; set; }
    }
}

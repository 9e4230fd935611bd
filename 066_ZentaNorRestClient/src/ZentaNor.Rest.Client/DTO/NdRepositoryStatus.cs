/*
 * Pairs a repository id, read from the repository key, with its status string.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdRepositoryStatus
    {
        [DataMember(Name = "repository")]
        public string RepositoryId { get; set; }

        [DataMember(Name = "status")]
        public string Status { get; set; }
    }
}

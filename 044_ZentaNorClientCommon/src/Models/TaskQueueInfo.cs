/*
 * Data contract that carries a document id, a user id and a client id and secret pair, all four
 * serialized together.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class TaskQueueInfo
    {
        [DataMember]
        public string DocumentId { get; set; }

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public string ClientId { get; set; }

        [DataMember]
        public string ClientSecret { get; set; }
    }
}

/*
 * Data contract naming a container of a document, with its id and ContainerType; DocumentInfo
 * keeps a list of these.
 */
using ZentaNor.Rest.Contracts.Enums.V2;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class DocumentContainer
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public ContainerType Type { get; set; }
    }
}

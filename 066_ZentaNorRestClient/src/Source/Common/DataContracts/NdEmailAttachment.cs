/*
 * Names one email attachment, read from the JSON member name.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    public class NdEmailAttachment
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}

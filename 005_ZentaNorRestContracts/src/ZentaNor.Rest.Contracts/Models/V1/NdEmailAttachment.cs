/*
 * Holds the name of one attachment listed in an email's attributes.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    public class NdEmailAttachment
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}

/*
 * Describes an envelope id by its string form, an optional version number and a document number,
 * which defaults to 1.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class EnvelopeIdDescription
    {
        [DataMember]
        public string StringRepresentation { get; set; }

        [DataMember]
        public int? VersionNumber { get; set; }

        [DataMember]
        public int DocumentNumber { get; set; } = 1;
    }
}

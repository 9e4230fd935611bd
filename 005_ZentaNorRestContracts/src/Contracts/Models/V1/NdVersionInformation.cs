/*
 * Extends NdVersion with the version it was created from, given by number, name and label, plus a
 * WOPI source address carried under "WOPISrc".
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdVersionInformation : NdVersion
    {
        [DataMember(Name = "createdFrom")]
        public int CreatedFrom { get; set; }

        [DataMember(Name = "createdFromName")]
        public string CreatedFromName { get; set; }

        [DataMember(Name = "createdFromLabel")]
        public string CreatedFromLabel { get; set; }

        [DataMember(Name = "WOPISrc")]
        public string WopiSrc { get; set; }
    }
}

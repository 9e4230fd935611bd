/*
 * Extends a version with the number it was created from and a WOPI source string bound to the
 * WOPISrc key.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdVersionInformation : NdVersion
    {
        [DataMember(Name = "createdFrom")]
        public int CreatedFrom { get; set; }

        [DataMember(Name = "WOPISrc")]
        public string WopiSrc { get; set; }
    }
}

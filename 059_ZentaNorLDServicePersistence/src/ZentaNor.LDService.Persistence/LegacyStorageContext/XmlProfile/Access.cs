/*
 * Holds the GUID, FULLNAME and RIGHTS attributes of one ACCESS element in a profile's ACCESSLIST,
 * as raw strings.
 */
namespace ZentaNor.LDService.Persistence.LegacyStorageContext.XmlProfile
{
    using System.Xml.Serialization;

    public class Access
    {
        [XmlAttribute("GUID")]
        public string Guid { get; set; }

        [XmlAttribute("FULLNAME")]
        public string Fullname { get; set; }

        [XmlAttribute("RIGHTS")]
        public string Rights { get; set; }
    }
}

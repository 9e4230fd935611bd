/*
 * Reads the GUID attribute of one CABINET element in CONTAININGCABINETS.
 */
namespace ZentaNor.LDService.Persistence.LegacyStorageContext.XmlProfile
{
    using System.Xml.Serialization;

    public class Cabinet
    {
        [XmlAttribute("GUID")]
        public string Guid { get; set; }
    }
}

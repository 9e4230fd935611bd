/*
 * Root ECHODOCS element whose ECHODOC children fill Profiles; loading uses only the first.
 */
namespace ZentaNor.LDService.Persistence.LegacyStorageContext.XmlProfile
{
    using System.Xml.Serialization;

    [XmlRoot("ECHODOCS")]
    public class EchoDocs
    {
        [XmlElement(ElementName = "ECHODOC")]
        public EchoDoc[] Profiles;
    }
}

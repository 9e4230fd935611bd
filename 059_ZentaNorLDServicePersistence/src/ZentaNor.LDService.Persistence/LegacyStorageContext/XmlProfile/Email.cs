/*
 * FROM, TO and CC attributes of a profile's EMAIL element, copied unchanged into the email
 * profile.
 */
namespace ZentaNor.LDService.Persistence.LegacyStorageContext.XmlProfile
{
    using System.Xml.Serialization;

    public class Email
    {
        [XmlAttribute("FROM")]
        public string From { get; set; }

        [XmlAttribute("TO")]
        public string To { get; set; }

        [XmlAttribute("CC")]
        public string Cc { get; set; }
    }
}

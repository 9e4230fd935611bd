/*
 * XML-serializer shape of one ECHODOC profile: attributes and child elements map onto properties.
 * Dates stay as raw strings or an OLE number for LegacyDocument to convert.
 */
namespace ZentaNor.LDService.Persistence.LegacyStorageContext.XmlProfile
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class EchoDoc
    {
        public EchoDoc()
        {
            // Created here because the serializer never fills this dictionary; the unknown-element
            // handler adds to it during parsing.
            CustomAttributes = new Dictionary<string, string>();
        }

        [XmlAttribute("ENVURL")]
        public string Url { get; set; }

        [XmlAttribute("VER")]
        public int Version { get; set; }

        [XmlAttribute("ECHOLOC")]
        public string FileName { get; set; }

        /// <summary>
        /// OLE Automation date as a day count, which LegacyDocument turns into UTC.
        /// </summary>
        [XmlAttribute("SERVERMOD")]
        public double LastSaved { get; set; }

        [XmlElement("ID")]
        public string Id { get; set; }

        [XmlElement("NAME")]
        public string Name { get; set; }

        [XmlElement("CREATEDBY")]
        public string CreatedByGuid { get; set; }

        [XmlElement("CREATED")]
        public string Created { get; set; }

        [XmlElement("MODIFIEDBY")]
        public string ModifiedByGuid { get; set; }

        [XmlElement("MODIFIED")]
        public string Modified { get; set; }

        /// <summary>
        /// Null when the profile has no EMAIL element.
        /// </summary>
        [XmlElement("EMAIL")]
        public Email Email { get; set; }

        [XmlArray("ACCESSLIST")]
        [XmlArrayItem("ACCESS")]
        public Access[] AccessList { get; set; }

        [XmlArray("CONTAININGCABINETS")]
        [XmlArrayItem("CABINET")]
        public Cabinet[] ContainingCabinets { get; set; }

        [XmlIgnore]
        public Dictionary<string, string> CustomAttributes { get; private set; }
    }
}

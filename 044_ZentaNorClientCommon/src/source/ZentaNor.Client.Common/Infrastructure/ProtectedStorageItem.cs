/*
 * One stored entry; both fields are written as XML attributes.
 */
using System.Xml.Serialization;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class ProtectedStorageItem
    {
        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}

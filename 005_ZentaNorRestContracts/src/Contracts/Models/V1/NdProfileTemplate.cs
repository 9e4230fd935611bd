/*
 * A named set of attribute values, with a ToString that renders the name and every attribute as
 * one line of text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdProfileTemplate
    {
        private const string NullFormat = "<null>";

        [DataMember(Name="name")]
        public string Name { get; set; }

        [DataMember(Name="attributeValues")]
        public IEnumerable<NdDocumentAttribute> Attributes { get; set; }

        /// <summary>
        /// With no explicit name, this member travels under its property name.
        /// </summary>
        [DataMember]
        public bool UseAttributeValuesAsInitial { get; set; }

        /// <summary>
        /// Has no DataMember attribute, so this data contract never serializes it.
        /// </summary>
        public bool IsDefault { get; set; }

        public override string ToString()
        {
            var result = new StringBuilder("Name: ");
            result.Append(Name ?? NullFormat);
            // A null Attributes list prints only the name. Each attribute adds ", {Id=…, Value=…,
            // Date=…}", and a null Name or Value is shown as "<null>".
            foreach (var attribute in Attributes ?? Enumerable.Empty<NdDocumentAttribute>())
            {
                result.Append(", {Id=")
                    .Append(attribute.Id)
                    .Append(", Value=")
                    .Append(attribute.Value ?? NullFormat)
                    .Append(", Date=")
                    .Append(attribute.DateValue)
                    .Append('}');
            }
            return result.ToString();
        }
    }
}

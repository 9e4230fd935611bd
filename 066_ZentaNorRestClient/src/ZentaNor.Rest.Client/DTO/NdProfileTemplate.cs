/*
 * Holds a named set of attribute values and a flag for using them as initial values, and renders
 * them as one line of text.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using System.Linq;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdProfileTemplate
    {
        private const string NULL_FORMAT = "<null>";

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "attributeValues")]
        public IEnumerable<NdDocumentAttribute> Attributes { get; set; }

        /// Determines if the system should use the attributes as initial values in the create doc dialog
        [DataMember]
        public bool UseAttributeValuesAsInitial { get; set; }

        /// <summary>
        /// A null Name or Value shows as &lt;null&gt;, and a null Attributes adds nothing. For
        /// example, Name "T" with one attribute of Id 5 and no value gives "Name: T, {Id=5,
        /// Value=&lt;null&gt;, Date=...}", with the date formatted by the current culture.
        /// </summary>
        public override string ToString()
        {
            var ret = new StringBuilder("Name: ");
            ret.Append(Name ?? NULL_FORMAT);
            foreach (var attr in Attributes ?? Enumerable.Empty<NdDocumentAttribute>())
            {
                ret.Append(", {Id=")
                    .Append(attr.Id)
                    .Append(", Value=")
                    .Append(attr.Value ?? NULL_FORMAT)
                    .Append(", Date=")
                    .Append(attr.DateValue)
                    .Append('}');
            }
            return ret.ToString();
        }
    }
}

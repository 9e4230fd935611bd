/*
 * Sync item carrying a document's standard and custom attributes. Equality compares the standard
 * part through NdDocumentStat.Equals and the custom part as sets of id and value pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdDocumentSyncItemWithProfileAttributes : IEquatable<NdDocumentSyncItemWithProfileAttributes>
    {
        [DataMember(Name = "customAttributes")]
        public IEnumerable<NdDocumentAttribute> CustomAttributes { get; set; }

        [DataMember(Name = "standardAttributes")]
        public NdDocumentStat StandardAttributes { get; set; }

        public bool Equals(NdDocumentSyncItemWithProfileAttributes other)
        {
            return other != null
                   && (StandardAttributes == null ? other.StandardAttributes == null : StandardAttributes.Equals(other.StandardAttributes))
                   && CustomAttributesAreEqual(other.CustomAttributes);
        }

        private bool CustomAttributesAreEqual(IEnumerable<NdDocumentAttribute> other)
        {
            if (CustomAttributes == null && other == null)
            {
                return true;
            }
            // One side null and the other not is unequal, even when the non-null side is empty.
            if ((CustomAttributes == null && other != null) ||
                (CustomAttributes != null && other == null))
            {
                return false;
            }

            // Except through the id-and-value comparer ignores order and duplicates, so each side
            // must hold no pair missing from the other. For example, [{1,a},{1,a},{2,b}] equals
            // [{2,b},{1,a}]. Dates, value lists and descriptions are not compared.
            var comp = new NdDocumentAttributeEqualityComparerOnlyIdAndValue();
            return CustomAttributes.Except(other, comp).Any() == false && other.Except(CustomAttributes, comp).Any() == false;
        }
    }
}

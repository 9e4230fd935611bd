/*
 * Holds one custom attribute of a document by numeric id, with a single value or a list of values,
 * a date value and their descriptions. EmitDefaultValue false omits null strings and lists and the
 * default date when writing. Equals compares every member, using a helper to compare the two lists
 * by content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdDocumentAttribute : IEquatable<NdDocumentAttribute>
    {
        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "value", EmitDefaultValue = false)]
        public string Value { get; set; }

        [DataMember(Name = "values", EmitDefaultValue = false)]
        public List<string> Values { get; set; }

        [DataMember(Name = "valueDate", EmitDefaultValue = false)]
        public DateTime DateValue { get; set; }

        [DataMember(Name = "description", EmitDefaultValue = false)]
        public string Description { get; set; }

        [DataMember(Name = "descriptions", EmitDefaultValue = false)]
        public List<string> Descriptions { get; set; }

        public bool Equals(NdDocumentAttribute other)
        {
            if (other == null)
            {
                return false;
            }
            // DateTime.Equals compares ticks only, so two dates with the same ticks but a
            // different Kind count as equal.
            return Id == other.Id
                   && Value == other.Value
                   && DateValue.Equals(other.DateValue)
                   && Description == other.Description
                   && AreEqual(Values, other.Values)
                   && AreEqual(Descriptions, other.Descriptions);
        }

        /// <summary>
        /// Null and empty are distinct: null against null gives true, null against an empty list
        /// gives false, and ["a","b"] against ["b","a"] gives false because order matters.
        /// </summary>
        private static bool AreEqual(List<string> first, List<string> second)
        {
            if (first == null && second == null)
            {
                return true;
            }
            if (first == null || second == null)
            {
                return false;
            }
            return first.SequenceEqual(second);
        }
    }
}

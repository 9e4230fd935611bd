/*
 * Records who checked a document out, their comment and when, and compares two such records by
 * value.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdCheckedOutInfo : IEquatable<NdCheckedOutInfo>
    {
        [DataMember(Name = "by")]
        public string By { get; set; }

        [DataMember(Name = "comment")]
        public string Comment { get; set; }

        [DataMember(Name = "when")]
        public DateTime When { get; set; }

        /// <summary>
        /// By and Comment compare ordinally and When by ticks; Equals(object) and GetHashCode
        /// aren't overridden, so non-generic calls and hash-based collections use reference
        /// identity.
        /// </summary>
        public bool Equals(NdCheckedOutInfo other)
        {
            if (other == null)
            {
                return false;
            }
            return By == other.By
                   && Comment == other.Comment
                   && When.Equals(other.When);
        }
    }
}

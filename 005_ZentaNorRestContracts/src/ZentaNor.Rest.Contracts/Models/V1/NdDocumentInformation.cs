/*
 * Aggregates what is returned about one document: owner location, standard attributes, checkout
 * state, permissions, miscellaneous flags, custom attributes, versions and email fields. Equals
 * delegates to each part's own Equals and to SequenceEqual for the lists. EmailAttributes and
 * ContentServerSupported are left out of the comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    /// <summary>
    /// Note: This object is used in the getinfo api
    /// as well as in getbyprofile and setprofile apis.
    /// </summary>
    [DataContract]
    public class NdDocumentInformation : IEquatable<NdDocumentInformation>
    {
        [DataMember(Name = "location")]
        public NdDocumentOwner OwnerInfo { get; set; }

        [DataMember(Name = "standardAttributes")]
        public NdDocumentStat DocInfo { get; set; }

        /// <summary>
        /// Optional on input and omitted from output when null.
        /// </summary>
        [DataMember(Name = "checkedOut", IsRequired = false, EmitDefaultValue = false)]
        public NdCheckedOutInfo CheckedOut { get; set; }

        [DataMember(Name = "permissions")]
        public List<NdDocumentPermission> Permissions { get; set; }

        [DataMember(Name = "misc")]
        public NdDocumentMiscellaneousInfo Misc { get; set; }

        [DataMember(Name = "customAttributes", IsRequired = false, EmitDefaultValue = false)]
        public List<NdDocumentAttribute> Attributes { get; set; }

        /// <summary>
        /// Last four versions, last version of each day and latest major version
        /// </summary>
        [DataMember(Name = "docVersions", IsRequired = false, EmitDefaultValue = false)]
        public List<NdVersionInformation> Versions { get; set; }

        [DataMember(Name = "email", IsRequired = false, EmitDefaultValue = false)]
        public NdEmailAttributes EmailAttributes { get; set; }

        [DataMember(Name = "contentServerSupported", IsRequired = false)]
        public bool ContentServerSupported { get; set; }

        public bool Equals(NdDocumentInformation other)
        {
            if (other == null)
            {
                return false;
            }
            // OwnerInfo, DocInfo, Permissions and Misc are dereferenced directly, so both
            // instances are expected to have them set; CheckedOut, Attributes and Versions allow
            // null. For the two optional lists, Equals(a, b) accepts both null or the same
            // reference, and otherwise non-null lists are compared in order. A null list therefore
            // differs from an empty one, and reordered entries make the documents unequal.
            return OwnerInfo.Equals(other.OwnerInfo) &&
                   DocInfo.Equals(other.DocInfo) &&
                   (CheckedOut == null ? other.CheckedOut == null : CheckedOut.Equals(other.CheckedOut)) &&
                   Permissions.SequenceEqual(other.Permissions) &&
                   Misc.Equals(other.Misc) &&
                   (Equals(Attributes, other.Attributes) || (Attributes != null && other.Attributes != null && Attributes.SequenceEqual(other.Attributes))) &&
                   (Equals(Versions, other.Versions) || (Versions != null && other.Versions != null && Versions.SequenceEqual(other.Versions)));
        }
    }
}

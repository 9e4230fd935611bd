/*
 * Bundles what is returned about one document: its location, standard attributes, check-out state,
 * permissions, miscellaneous flags, custom attributes, versions and email attributes. Equals walks
 * these parts and hands each to that part's own comparison; EmailAttributes takes no part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdDocumentInformation : IEquatable<NdDocumentInformation>
    {
        [DataMember(Name = "location")]
        public NdDocumentOwner OwnerInfo { get; set; }

        [DataMember(Name = "standardAttributes")]
        public NdDocumentStat DocInfo { get; set; }

        [DataMember(Name = "checkedOut", IsRequired = false, EmitDefaultValue = false)]
        public NdCheckedOutInfo CheckedOut { get; set; }

        [DataMember(Name = "permissions")]
        public List<NdDocumentPermission> Permissions { get; set; }

        [DataMember(Name = "misc")]
        public NdDocumentMiscellaneousInfo Misc { get; set; }

        [DataMember(Name = "customAttributes", IsRequired = false, EmitDefaultValue = false)]
        public List<NdDocumentAttribute> Attributes { get; set; }

        [DataMember(Name = "docVersions", IsRequired = false, EmitDefaultValue = false)]
        public List<NdVersionInformation> Versions { get; set; }

        /// <summary>
        /// This properity if returned it describes the information of the email attributes. 
        /// </summary>
        [DataMember(Name="email", IsRequired = false, EmitDefaultValue = false)]
        public NdEmailAttributes EmailAttributes { get; set; }

        public bool Equals(NdDocumentInformation other)
        {
            if (other == null) return false;
            // OwnerInfo, DocInfo, Permissions and Misc must be non-null here, as must
            // other.Permissions, or a null reference or argument exception is thrown. CheckedOut,
            // Attributes and Versions may be null: the static Equals first accepts both null or
            // the same reference, then the fallback compares by value, lists element by element in
            // order. NdVersionInformation defines no equality of its own, so version elements
            // match only by reference.
            return OwnerInfo.Equals(other.OwnerInfo)
                   && DocInfo.Equals(other.DocInfo)
                   && (Equals(CheckedOut, other.CheckedOut) || (CheckedOut != null && CheckedOut.Equals(other.CheckedOut)))
                   && Permissions.SequenceEqual(other.Permissions)
                   && Misc.Equals(other.Misc)
                   && (Equals(Attributes, other.Attributes) || (Attributes != null && other.Attributes != null && Attributes.SequenceEqual(other.Attributes)))
                   && (Equals(Versions, other.Versions) || (Versions != null && other.Versions != null && Versions.SequenceEqual(other.Versions)));
        }
    }
}

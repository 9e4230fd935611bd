/*
 * Carries ten boolean state flags for a document, among them approval, archive, signature,
 * deletion, hold and lock states. Two instances are equal when all ten flags match.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    /// <summary>
    /// Note: This object is used in the getinfo api
    /// as well as in getbyprofile and setprofile apis.
    /// </summary>
    [DataContract]
    public class NdDocumentMiscellaneousInfo : System.IEquatable<NdDocumentMiscellaneousInfo>
    {
        [DataMember(Name = "approved")]
        public bool IsApproved { get; set; }

        [DataMember(Name = "archived")]
        public bool IsArchived { get; set; }

        [DataMember(Name = "signed")]
        public bool IsSigned { get; set; }

        [DataMember(Name = "deleted")]
        public bool IsDeleted { get; set; }

        [DataMember(Name = "favorite")]
        public bool IsFavorite { get; set; }

        [DataMember(Name = "echo")]
        public bool IsEcho { get; set; }

        [DataMember(Name = "external")]
        public bool IsExternal { get; set; }

        [DataMember(Name = "hold")]
        public bool IsHold { get; set; }

        [DataMember(Name = "locked")]
        public bool IsLocked { get; set; }

        /// <summary>
        /// Tracked apart from IsLocked; Equals compares the two flags independently.
        /// </summary>
        [DataMember(Name = "officialLocked")]
        public bool IsOfficialVersionLocked { get; set; }

        /// <summary>
        /// Only this typed overload is defined, so object.Equals and GetHashCode keep reference
        /// behaviour. This comparison applies where callers use the typed method, as
        /// NdDocumentInformation.Equals does through Misc.Equals.
        /// </summary>
        public bool Equals(NdDocumentMiscellaneousInfo other)
        {
            // A null argument is unequal. The flags are plain bools, so they need no null handling
            // of their own.
            if (other == null)
            {
                return false;
            }
            return IsApproved == other.IsApproved &&
                   IsArchived == other.IsArchived &&
                   IsSigned == other.IsSigned &&
                   IsDeleted == other.IsDeleted &&
                   IsFavorite == other.IsFavorite &&
                   IsEcho == other.IsEcho &&
                   IsExternal == other.IsExternal &&
                   IsHold == other.IsHold &&
                   IsLocked == other.IsLocked &&
                   IsOfficialVersionLocked == other.IsOfficialVersionLocked;
        }
    }
}

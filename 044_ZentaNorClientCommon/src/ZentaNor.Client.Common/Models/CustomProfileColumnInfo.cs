/*
 * Identifies a profile column either by a custom attribute id or, when that id is null, by a
 * standard attribute type. Equality and hashing follow the same choice, and the display name plays
 * no part in either.
 */
using System.Runtime.Serialization;
using ZentaNor.Client.Dal.Models;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class CustomProfileColumnInfo
    {
        [DataMember]
        public int? CustomProfileAttrbiuteId { get; set; }

        [DataMember]
        public StandartProfileAttributeType? StandartProfileAttributeType { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var other = obj as CustomProfileColumnInfo;
            if (other == null)
            {
                return false;
            }

            // Only this side's id chooses the rule: when it is set, an object whose id is null is
            // unequal; when it is absent, the types are compared.
            if (CustomProfileAttrbiuteId != null)
            {
                return CustomProfileAttrbiuteId == other.CustomProfileAttrbiuteId;
            }
            else
            {
                return StandartProfileAttributeType == other.StandartProfileAttributeType;
            }
        }

        public override int GetHashCode()
        {
            if (CustomProfileAttrbiuteId == null)
            {
                return (int) StandartProfileAttributeType;
            }

            // For example, id 7 hashes to 700.
            return 100 * CustomProfileAttrbiuteId.Value;
        }
    }
}

/*
 * Describes a profile column that is either a custom attribute, known by its numeric id, or a
 * standard attribute, known by its enum type. Equals and GetHashCode follow that split, so columns
 * match in sets and dictionaries by attribute identity alone.
 */
using Newtonsoft.Json;
using ZentaNor.Rest.Contracts.Models.V2;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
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

        /// <summary>
        /// Json.NET skips this value, but the data contract serializer still writes it.
        /// </summary>
        [JsonIgnore]
        [DataMember]
        public int? SortingField { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
 
            var column = obj as CustomProfileColumnInfo;
            if (column == null)
            {
                return false;
            }
 
            // When this column has a custom id, only the ids are compared. For example, ids 5 and
            // 5 match even if their display names differ.
            if (CustomProfileAttrbiuteId != null)
            {
                return CustomProfileAttrbiuteId == column.CustomProfileAttrbiuteId;
            }
 
            return StandartProfileAttributeType == column.StandartProfileAttributeType;
        }
 
        public override int GetHashCode()
        {
            if (CustomProfileAttrbiuteId == null)
            {
                // A standard column hashes to its enum value; custom id 3 hashes to 300.
                return (int)StandartProfileAttributeType;
            }
 
            return 100 * (int)CustomProfileAttrbiuteId;
        }
    }
}

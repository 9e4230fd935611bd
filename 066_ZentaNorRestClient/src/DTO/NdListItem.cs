using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    /// <summary>
    /// Item of a list.
    /// </summary>
    [DataContract]
    public class NdListItem
    {
        /// <summary>
        /// ID of an item.
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; set; }
        /// <summary>
        /// Type of an item.
        /// </summary>
        [DataMember(Name = "type")]
        public string Type { get; set; }        
    }
}

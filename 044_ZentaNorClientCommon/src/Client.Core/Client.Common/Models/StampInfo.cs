/*
 * Serializable settings for a text stamp: its text, font size, font color held as one integer, and
 * its StampLocation position.
 */
using System.Runtime.Serialization;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class StampInfo
    {
        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public int FontSize { get; set; }

        [DataMember]
        public int FontColor { get; set; }

        [DataMember]
        public StampLocation StampPosition { get; set; }
    }
}

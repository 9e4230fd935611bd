/*
 * Serializable description of a text stamp: its text, font size, font colour as an integer, and
 * its placement.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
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

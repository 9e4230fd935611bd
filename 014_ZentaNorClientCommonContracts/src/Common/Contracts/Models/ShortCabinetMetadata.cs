/*
 * Serializable cabinet summary holding an id and two filing flags.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
  [DataContract]
  public class ShortCabinetMetadata
  {
    /// <summary>
    /// New instances allow filing in workspaces and do not force foldering until a caller changes
    /// them.
    /// </summary>
    public ShortCabinetMetadata() 
    { 
      this.AllowFileInWorkspaces = true;
      this.ForceFoldering = false;
    }

    [DataMember]
    public string Id { get; set; }

    [DataMember]
    public bool AllowFileInWorkspaces { get; set; }

    [DataMember]
    public bool ForceFoldering { get; set; }
  }
}

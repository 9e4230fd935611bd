using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
  [DataContract]
  public class SearchContainerInfo
  {
    /// <summary>
    /// Empty returns this one shared instance on every call, and its setters are public, so a value
    /// set through it is seen by every caller.
    /// </summary>
    private static readonly SearchContainerInfo empty = new SearchContainerInfo();

    public static SearchContainerInfo Empty => empty;

    [DataMember]
    public string CabinetId { get; set; }

    [DataMember]
    public string ContainerId { get; set; }

    [DataMember]
    public string ContainerName { get; set; }

    [DataMember]
    public string CabinetName { get; set; }

    [DataMember]
    public string RepositoryId { get; set; }

    [DataMember]
    public StorageItemType? Type { get; set; }

    /// <summary>
    /// To be used in POF to avoid additional server call on POF req open to infer NDWeb documents for Teams tab config.
    /// Only the POF SearchContainerInfo instance should have this data populated.
    /// </summary>
    public bool IsCollaborationSpacesEnacledForCabinet { get; set; }
    /// <summary>
    /// Only the id and name fields go into this text; Type and the collaboration flag are left out.
    /// </summary>
    public override string ToString() =>
      $"Repo: '{this.RepositoryId}' Cab: {this.CabinetName}['{this.CabinetId}'] Container: {this.ContainerName} ['{this.ContainerId}']";
  }
}

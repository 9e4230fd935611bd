using System.Collections.Generic;
using System.Runtime.Serialization;
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.LDService.SyncService.Infrastructure.Rest
{
    /// <summary>
    /// User Membership
    /// </summary>
    [DataContract]
    public class NdUserMembership
    {
      /// <summary>
      /// List of repositories
      /// </summary>
      [DataMember(Name=@"Repositories")]
      public List<NdRepositoryInfo2> Repositories { get; set; }
    }

  /// <summary>
  /// Repository entry of a user membership. The DataMember names are the names on the wire, so a
  /// property may be renamed but its Name value must stay as it is.
  /// </summary>
  [DataContract]
  public class NdRepositoryInfo2
  {
    /// <summary>
    /// Repository Name
    /// </summary>
    [DataMember(Name = "Name")]
    public string Name { get; set; }
    /// <summary>
    /// Repository Guid
    /// </summary>
    [DataMember(Name = "Guid")]
    public string Guid { get; set; }
    /// <summary>
    /// Repository Options
    /// </summary>
    [DataMember(Name = "Options")]
    public string Options { get; set; }
    /// <summary>
    /// List of cabinets
    /// </summary>
    [DataMember(Name = "Cabinets")]
    public List<NdCabinetInfo2> Cabinets { get; set; }
  }

  /// <summary>
  /// Cabinet entry nested under a repository. DefaultCabinet is typed object, so its runtime type
  /// depends on the serializer and the payload; check it before casting.
  /// </summary>
  [DataContract]
  public class NdCabinetInfo2
  {
    /// <summary>
    /// Cabinet Name
    /// </summary>
    [DataMember(Name = "Name")]
    public string Name { get; set; }
    /// <summary>
    /// Repository Name
    /// </summary>
    [DataMember(Name = "RepositoryName")]
    public string RepositoryName { get; set; }
    /// <summary>
    /// Cabinet Guid
    /// </summary>
    [DataMember(Name = "Guid")]
    public string Guid { get; set; }
    /// <summary>
    /// Cabinet Options
    /// </summary>
    [DataMember(Name = "Options")]
    public string Options { get; set; }
    /// <summary>
    /// Default Cabinet
    /// </summary>
    [DataMember(Name = "DefaultCabinet")]
    public object DefaultCabinet { get; set; }
    /// <summary>
    /// Admin Type
    /// </summary>
    [DataMember(Name = "AdminType")]
    public CabinetAdminType AdminType { get; set; }
  }
}

/*
 * Extends the REST replica model with a device name and version number. It can be built empty,
 * from the three values, or from a stored NdSyncReplica whose replica id, device name and version
 * pass through the three-value constructor.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Models
{
  using ZentaNor.Rest.Contracts.Models.V1;
  using ZentaNor.SyncClient.Common.DAL.Models;

  public class NdSyncReplicaInfo : NdReplica
  {
    public NdSyncReplicaInfo() : base()
    {
    }

    public NdSyncReplicaInfo(string replicaId, string deviceName, string ndSyncVersionNumber)
    {
      ReplicaID = replicaId;
      DeviceName = deviceName;
      VersionNumber = ndSyncVersionNumber;
    }

    public NdSyncReplicaInfo(NdSyncReplica ndSyncReplica) : this(ndSyncReplica.ReplicaId, ndSyncReplica.DeviceName,
      ndSyncReplica.VersionNumber)
    {
    }

    public string DeviceName { get; set; }

    public string VersionNumber { get; set; }
  }
}

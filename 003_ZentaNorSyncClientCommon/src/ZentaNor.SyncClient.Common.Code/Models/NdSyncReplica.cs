/*
 * Entity keyed by UserId, so it holds at most one replica ID, device name and version per user.
 */
using System.ComponentModel.DataAnnotations;

namespace ZentaNor.SyncClient.Common.DAL.Models
{
    public class NdSyncReplica
    {
        [Key]
        public string UserId { get; set; }
        public string ReplicaId { get; set; }
        public string DeviceName { get; set; }
        public string VersionNumber { get; set; }
    }
}

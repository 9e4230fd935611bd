/*
 * Serializable queue entry naming a document and a user, a client id and secret, and whether
 * uploading should mark the version official.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
  [DataContract]
  public class TaskQueueInfo
  {
    [DataMember]
    public string DocumentId { get; set; }

    [DataMember]
    public string UserId { get; set; }

    [DataMember]
    public string ClientId { get; set; }

    [DataMember]
    public string ClientSecret { get; set; }

    [DataMember]
    public bool SetIsOfficialOnUpload { get; set; }
  }
}

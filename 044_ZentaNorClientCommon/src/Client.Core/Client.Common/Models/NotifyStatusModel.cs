using System.Runtime.Serialization;
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client.Common.Models
{
    /// <summary>
    /// Notification payload for a file or item, with status, message, version and optional backup
    /// file and link.
    /// </summary>
    [DataContract]
    public class NotifyStatusModel : FileNameInfo
    {
        /// <summary>
        /// Item Id
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Notification type
        /// </summary>
        [DataMember]
        public NotificationStatus Status { get; set; }

        /// <summary>
        /// Is OK/Cancel balloon shown top most
        /// </summary>
        [DataMember]
        public bool IsTopMostWindow { get; set; }

        /// <summary>
        /// Notification message
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string BackupFileName { get; set; }

        /// <summary>
        /// Document version
        /// </summary>
        [DataMember]
        public int? Version { get; set; }

        /// <summary>
        /// Is the notification referenced the specific version for storage item?
        /// </summary>
        [DataMember]
        public bool IsVersionSpecific { get; set; }

        [DataMember]
        public string Url { get; set; }

        /// <summary>
        /// Not serialized, so Identifier is null on the receiving side of a round trip until it is
        /// set again.
        /// </summary>
        [IgnoreDataMember]
        public string Identifier { get; set; }
    }
}

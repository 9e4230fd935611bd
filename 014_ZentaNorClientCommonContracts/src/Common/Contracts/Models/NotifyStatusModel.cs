/*
 * Data contract for a notification status about a file. It adds an id, status, message, backup
 * file name, version, link and creator to the file name information it inherits.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class NotifyStatusModel : FileNameInfo
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public NotificationStatus Status { get; set; }

        [DataMember]
        public bool IsTopMostWindow { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string BackupFileName { get; set; }

        [DataMember]
        public int? Version { get; set; }

        [DataMember]
        public bool IsVersionSpecific { get; set; }

        [DataMember]
        public string Url { get; set; }

        /// <summary>
        /// Identifier and VersionLabel carry no DataMember, so within this data contract they are
        /// not carried across serialization.
        /// </summary>
        [IgnoreDataMember]
        public string Identifier { get; set; }

        [DataMember]
        public bool ForceShowNotification { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        public string VersionLabel { get; set; }
    }
}

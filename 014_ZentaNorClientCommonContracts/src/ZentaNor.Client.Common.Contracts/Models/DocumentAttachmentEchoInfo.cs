using ZentaNor.Client.COM.States;
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class DocumentAttachmentEchoInfo
    {
        [DataMember]
        public string LocalFileName { get; set; }

        [DataMember]
        public string DocumentId { get; set; }

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Extension { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Stored as UTC ticks; the date properties below convert them to the machine's local time
        /// on every read.
        /// </summary>
        [DataMember]
        public long CreatedUtcTicks { get; set; }

        [DataMember]
        public long LaseUsedUtcTicks { get; set; }

        [DataMember]
        public SaveStatus SaveStatus { get; set; }

        [DataMember]
        public EchoingFileState AttachmentState { get; set; }

        [DataMember]
        public string BackupFileName { get; set; }

        /// <summary>
        /// Has no DataMember attribute, so this and AttachmentType are not carried by the data
        /// contract and keep their defaults after deserialization.
        /// </summary>
        public bool? IsEcho { get; set; }

        /// <summary>
        /// Creation date for document\version. For document download it's file creation date,
        /// for ZentaNor local folder it can be any date, that user select.
        /// </summary>
        public DateTime CreatedDate { get { return new DateTime(CreatedUtcTicks, DateTimeKind.Utc).ToLocalTime(); } }

        /// <summary>
        /// Last interaction date for document\version. For document download it's last opened date,
        /// for ZentaNor local folder it can be any date, that user select.
        /// </summary>
        public DateTime LaseUsedDate { get { return new DateTime(LaseUsedUtcTicks, DateTimeKind.Utc).ToLocalTime(); } }
        public string AttachmentType { get; set; }
    }
}

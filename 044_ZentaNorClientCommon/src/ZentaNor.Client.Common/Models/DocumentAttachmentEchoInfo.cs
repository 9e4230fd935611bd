/*
 * Serializable state of a locally held attachment of a document, with its save status, echo state
 * and backup file name; the creation time is carried as UTC ticks.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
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

        [DataMember]
        public long CreatedUtcTicks { get; set; }

        [DataMember]
        public SaveStatus SaveStatus { get; set; }

        [DataMember]
        public EchoingFileState AttachmentState { get; set; }

        [DataMember]
        public string BackupFileName { get; set; }

        /// <summary>
        /// Not a data member, so it is not carried through serialization and reads null on a
        /// deserialized copy.
        /// </summary>
        public bool? IsEcho { get; set; }

        public DateTime CreatedDate
        {
            // The ticks are read as UTC and converted to local time on every get.
            get { return new DateTime(CreatedUtcTicks, DateTimeKind.Utc).ToLocalTime(); }
        }
    }
}

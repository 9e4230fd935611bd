/*
 * Pairs a storage item with an attachment and exposes the attachment's id, name and extension as
 * non-serialized pass-through properties that override the FileNameInfo base.
 */
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class StorageItemAttacmentInfo : FileNameInfo
    {
        public StorageItemAttacmentInfo(StorageItemInfo storageItem, NdAttachment attachment)
        {
            StorageItem = storageItem;
            AttachmentItem = attachment;
        }

        [DataMember]
        public StorageItemInfo StorageItem { get; set; }

        [DataMember]
        public NdAttachment AttachmentItem { get; set; }

        /// <summary>
        /// These read AttachmentItem on every access, so it must be non-null before they are used.
        /// </summary>
        [IgnoreDataMember]
        public string AttachmentId => AttachmentItem.Id;

        [IgnoreDataMember]
        public override string Name => AttachmentItem.Name;

        [IgnoreDataMember]
        public override string Extension => AttachmentItem.Extension;
    }
}

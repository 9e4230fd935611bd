/*
 * Wraps one attachment of a stored item so it can act as a file name source. The parent item and
 * the attachment are data members, while the id, name and extension are read live from the
 * attachment and left out of serialization.
 */
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Common.Contracts.Models
{
  [DataContract]
  public class StorageItemAttacmentInfo : FileNameInfo
  {
    public StorageItemAttacmentInfo(StorageItemInfo storageItem, DocumentAttachment attachment)
    {
      this.StorageItem = storageItem;
      this.AttachmentItem = attachment;
    }

    [DataMember]
    public StorageItemInfo StorageItem { get; set; }

    [DataMember]
    public DocumentAttachment AttachmentItem { get; set; }

    /// <summary>
    /// AttachmentItem must be set before these are read, or a NullReferenceException is thrown.
    /// </summary>
    [IgnoreDataMember]
    public string AttachmentId => AttachmentItem.Id;

    [IgnoreDataMember]
    public override string Name => AttachmentItem.Name;

    [IgnoreDataMember]
    public override string Extension => AttachmentItem.Ext;
  }
}

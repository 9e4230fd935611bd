using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models.ObtainDocument
{
    public enum ObtainDocumentMode
    {
        [EnumMember]
        Checkout,
        [EnumMember]
        ReadOnly,
        Locked = ReadOnly,
        [EnumMember]
        DoNotCheckoutDocument,
        [EnumMember]
        ForceCheckout,
        [EnumMember]
        CreateCopy,
        [EnumMember]
        OpenAsNewVersion,
        [EnumMember]
        CreateAttachment,
        [EnumMember]
        CreatePdfAttachment,
        [EnumMember]
        ReadOnlyAttachment,
        [EnumMember]
        CreateAttachmentFromNdAttachment,
        [EnumMember]
        CreatePdfAttachmentFromNdAttachment,
        [EnumMember]
        DownloadDocumentWithUnsupportedExtension,
        [EnumMember]
        CreateNewVersionForDocumentWithUnsupportedExtension,
        [EnumMember]
        AttachToEmail,
        [EnumMember]
        ObtainNdAttachments,
        [EnumMember]
        ObtainNdAttachmentsCopyOnly,
        [EnumMember]
        ObtainNdAttachmentsAndCopyToAttachmentsFolder,
        [EnumMember]
        ObtainNdAttachmentsAndCopyToAttachmentsFolderOnlyRest,
        [EnumMember]
        ObtainNdAttachmentsAndCopyToAttachmentsFolderRest,
        [EnumMember]
        Normal,
    }
}

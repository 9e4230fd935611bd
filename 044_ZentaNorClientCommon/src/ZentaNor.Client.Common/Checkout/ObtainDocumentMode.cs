/*
 * Ways of obtaining a document, numbered by position from Checkout at 0, so inserting a member
 * shifts every later value.
 */
namespace ZentaNor.Client.Common.Models
{
    public enum ObtainDocumentMode
    {
        Checkout,
        ReadOnly,
        DoNotCheckoutDocument,
        ForceCheckout,
        CreateCopy,
        OpenAsNewVersion,
        CreateAttachment,
        CreatePdfAttachment,
        CreateCopyOfficial,
        ReadOnlyAttachment,
        CreateAttachmentFromNdAttachment,
        CreatePdfAttachmentFromNdAttachment,
        OpenReadOnly
    }
}

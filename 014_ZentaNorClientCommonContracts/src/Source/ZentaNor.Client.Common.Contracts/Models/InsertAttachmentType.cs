/*
 * Describes which insert options apply, from single modes up to All, ContainersOnly or
 * InsertWhicheverAllowed.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum InsertAttachmentType
    {
        InsertAsFile,
        InsertAsLink,
        InsertAsFileAndLink,
        InsertAsSecuredLink,
        All,
        ContainersOnly,
        InsertAttachmentOnly,
        InsertWhicheverAllowed,
        DocumentInfoOnly,
        InsertDocumentInfo
    }
}

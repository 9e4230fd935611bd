/*
 * Enumerates the choices the insert-attachment dialog returns: file, link, secured link, document
 * info or web app actions.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public enum InsertAttachmentDialogResult
    {
        InsertAsFile,
        InsertAsLink,
        InsertAsFileAndLink,
        GotoWebApplication,
        AdvancedSearch,
        InsertAsSecuredLink,
        AppendAttachment,
        AppendDocumentInfo,
        InsertAttachment,
        InsertDocumentInfo,
        OpenWebApp
    }
}

/*
 * Choices from an insert-attachment dialog; InsertAsFile is 0 and the default.
 */
namespace ZentaNor.Client.Common.Models
{
    public enum InsertAttachmentDialogResult
    {
        InsertAsFile,
        InsertAsLink,
        InsertAsFileAndLink,
        GotoWebApplication,
        AdvancedSearch
    }
}

/*
 * Reports whether imports are still uploading and supplies text for a confirmation prompt.
 */
namespace ZentaNor.Client.Presentation.Interfaces
{
    public interface IDocumentImportOngoingUploads
    {
        string ConfirmationText { get; }

        bool CheckForOngoingUploads();
    }
}

/*
 * Extends the document event data with four save-related boolean flags, each publicly readable and
 * settable.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public class SaveDocumentEventArgs : DocumentEventArgs
    {
        public bool IsSaveAs { get; set; }
        public bool CancelDefaultDialog { get; set; }
        public bool KeepUnsavedChanges { get; set; }

        public bool TryToWaitForFileUnlockingOnUpload { get; set; }
    }
}

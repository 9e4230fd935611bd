namespace ZentaNor.Client.Common.Contracts.Models
{
    using ZentaNor.Client.Common.Contracts.Interfaces;

    /// <summary>
    /// Handlers set these flags to steer closing. Every flag is false unless set.
    /// </summary>
    public class DocumentClosingEventArgs : DocumentEventArgs
    {
        public bool CancelDefaultDialog { get; set; }

        /// <summary>
        /// If there are unsaved local changes, this flag can be used to differentiate whether
        /// SDK should display the prompt asking whether or not to keep the changes (that would be maintained until the 
        /// next time when the document version check is triggered).
        /// </summary>
        public bool KeepUnsavedChanges { get; set; }

        /// <summary>
        /// Whether file upload should be retried for a timeout period in case upload is unavailable
        /// because the file is locked by another process.
        /// Is set only from SaveModel.
        /// </summary>
        public bool TryToWaitForFileUnlockingOnUpload { get; set; }
    }
}

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// Shows which items should be selected, if user has chosen quick selection.
    /// </summary>
    public enum QuickSelectionRule
    {
        /// <summary>
        /// Only messages should be selected.
        /// </summary>
        Messages,

        /// <summary>
        /// Only messages and attachments should be selected.
        /// </summary>
        MessagesAndAttachments,

        /// <summary>
        /// All attachments should be selected, regardless they are part of a message or not.
        /// </summary>
        Attachments
    }
}

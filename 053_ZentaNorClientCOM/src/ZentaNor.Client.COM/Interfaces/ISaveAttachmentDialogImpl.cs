namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Interface that represents a dialog useful to save attachments on a document.
    /// </summary>
    public interface ISaveAttachmentDialogImpl : ISaveAttachmentDialog
    {
        /// <summary>
        /// Occurs after save attachment dialog result is available.
        /// </summary>
        event SaveAttachmentDialogResultEventHandler SaveAttachmentDialogResultEvent;

        /// <summary>
        /// Occurs after upload attachment result is available.
        /// </summary>
        event UploadAttachmentResultEventHandler UploadAttachmentResultEvent;
    }
}

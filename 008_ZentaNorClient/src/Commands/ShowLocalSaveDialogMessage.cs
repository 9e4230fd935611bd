namespace ZentaNor.Client.AddIn
{
    /// <summary>
    /// The message that tells the add-in to open a Save-Dialog to a local file for the user.
    /// </summary>
    public class ShowLocalSaveDialogMessage
    {
        /// <summary>
        /// Stores the document as given; a null document is not rejected here.
        /// </summary>
        public ShowLocalSaveDialogMessage(IOfficeDocument document)
        {
            Document = document;
        }

        /// <summary>
        /// The document which is supposed to be saved to the local disc via the dialog.
        /// </summary>
        public IOfficeDocument Document { get; set; }
    }
}

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// How editing attachments went: whether they were renamed and whether they were converted to PDF.
    /// </summary>
    public class EditAttachmentsResult
    {
        public bool WasRenamedSuccessfuly { get; set; }

        public bool WasConvertedToPdfSeccessfuly { get; set; }
    }
}

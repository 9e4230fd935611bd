namespace ZentaNor.NdClick.Contracts.Models
{
    /// <summary>
    /// A file attached to a new e-mail, with the name it shows and the document it comes from.
    /// </summary>
    public class EmailAttachment
    {
        public EmailAttachment(string path, string displayName, string documentId)
        {
            Path = path;
            DisplayName = displayName;
            DocumentId = documentId;
        }

        public string Path { get; }

        public string DisplayName { get; }

        public string DocumentId { get; }
    }
}

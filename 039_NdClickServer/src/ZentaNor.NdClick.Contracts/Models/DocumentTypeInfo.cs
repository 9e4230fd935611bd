namespace ZentaNor.NdClick.Contracts.Models
{
    /// <summary>
    /// A file type that can be created: its extension and its name for the user.
    /// </summary>
    public class DocumentTypeInfo
    {
        public DocumentTypeInfo(string extension, string name)
        {
            Extension = extension;
            Name = name;
        }

        public string Extension { get; }

        public string Name { get; }
    }
}

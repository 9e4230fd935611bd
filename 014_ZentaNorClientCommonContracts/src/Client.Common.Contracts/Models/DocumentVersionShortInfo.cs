/*
 * Plain data holder that pairs a document's identifiers, name and extension with one version's
 * label and number.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public class DocumentVersionShortInfo
    {
        public string DocumentIdentifier { get; set; }
        public string DocumentId { get; set; }
        public string DocumentName { get; set; }
        public string Extension { get; set; }
        public string VersionLabel { get; set; }
        public int VersionNumber { get; set; }
    }
}

/*
 * Result of fetching a document for comparison: a success flag, the local file name, and whether
 * the document was already open.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    public class DownloadDocumentForComparisonResult
    {
        public bool IsDownloadedSuccessfully { get; set; }
        public string LocalFileName { get; set; }
        public bool IsAlreadyOpened { get; set; }
    }
}

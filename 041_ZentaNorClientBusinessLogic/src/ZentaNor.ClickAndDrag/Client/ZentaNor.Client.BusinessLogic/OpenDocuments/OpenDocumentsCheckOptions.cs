/*
 * Details of a closed document and what triggered the check; the scheduler passes them to the
 * inspector on the first tick after a document-closed message.
 */
namespace ZentaNor.Client.BusinessLogic.OpenDocuments
{
    public class OpenDocumentsCheckOptions
    {
        public string TriggerSource { get; set; }
        public string ClosedDocumentId { get; set; }
        public int ClosedDocumentVersion { get; set; }
        public string ClosedDocumentUser { get; set; }
    }
}

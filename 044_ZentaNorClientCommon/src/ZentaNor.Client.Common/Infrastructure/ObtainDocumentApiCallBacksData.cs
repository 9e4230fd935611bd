/*
 * Bundles a raise-event flag with two result and handler pairs: one for opening a document and one
 * for opening a document or attachment.
 */
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class ObtainDocumentApiCallBacksData
    {
        public bool RaiseEvent { get; set; }
        public IOpenResult OpenDocumentResult { get; set; }
        public ProcessDocumentEventHandler ProcessDocumentHandler { get; set; }
        public IOpenDocumentOrAttachmentResult OpenDocumentOrAttachmentResult { get; set; }
        public ProcessDocumentOrAttachmentEventHandler ProcessDocumentOrAttachmentHandler { get; set; }
    }
}

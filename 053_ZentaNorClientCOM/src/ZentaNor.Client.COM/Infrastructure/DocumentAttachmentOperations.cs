/*
 * Exposes operations on locally opened document attachments to COM clients, addressed by full file
 * name: querying attachment info, closing an attachment and setting its state. Each call forwards
 * to one implementation object, which also raises the close result event.
 * CheckCloseDocumentAttachmentResult reads the close outcome from the same object.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("2411c6b0-3444-45f4-b716-96328a398abb")]
    [ProgId("ZentaNor.DocumentAttachmentOperations")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IDocumentAttachmentOperationsEvents))]
    public class DocumentAttachmentOperations : StandardOleMarshalObject, IDocumentAttachmentOperations
    {
        [ComVisible(false)]
        public IDocumentAttachmentOperationsImpl DocumentAttachmentOperationsImpl { get; set; }

        public DocumentAttachmentOperations(IDocumentAttachmentOperationsImpl documentAttachmentOperationsImpl)
        {
            DocumentAttachmentOperationsImpl = documentAttachmentOperationsImpl;
        }

        public event CloseDocumentAttachmentResultEventHandler CloseDocumentAttachmentResultEvent
        {
            add => DocumentAttachmentOperationsImpl.CloseDocumentAttachmentResultEvent += value;
            remove => DocumentAttachmentOperationsImpl.CloseDocumentAttachmentResultEvent -= value;
        }

        /// <summary>
        /// Passes the context straight on; the wrapper keeps no copy, so replacing the context is
        /// handled by the implementation.
        /// </summary>
        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            DocumentAttachmentOperationsImpl.SetAuthorizationContext(context);
        }

        public IDocumentAttachmentInfo GetLocalDocumentAttachmentInfo(string fullFileName)
        {
            return DocumentAttachmentOperationsImpl.GetLocalDocumentAttachmentInfo(fullFileName);
        }

        public ICloseDocumentAttachmentResult CheckCloseDocumentAttachmentResult()
        {
            return DocumentAttachmentOperationsImpl.CheckCloseDocumentAttachmentResult();
        }

        public void CloseDocumentAttachment(string fullFileName, bool raiseEvent = true)
        {
            DocumentAttachmentOperationsImpl.CloseDocumentAttachment(fullFileName, raiseEvent);
        }

        /// <summary>
        /// The state is a plain integer passed as received; the values it accepts are set by the
        /// implementation.
        /// </summary>
        public void SetAttachmentState(string fullFileName, int state)
        {
            DocumentAttachmentOperationsImpl.SetAttachmentState(fullFileName, state);
        }
    }
}

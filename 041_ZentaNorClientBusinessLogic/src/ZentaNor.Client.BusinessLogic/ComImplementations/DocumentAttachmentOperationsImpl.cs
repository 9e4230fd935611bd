/*
 * Exposes document attachment operations as a thin pass-through. Every method and the close result
 * event forward to the one proxy given at construction, with no state or checks added here.
 * Closing is a request with a raiseEvent flag, and CheckCloseDocumentAttachmentResult and the
 * forwarded event sit beside it on the same proxy.
 */
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations;

public class DocumentAttachmentOperationsImpl : IDocumentAttachmentOperationsImpl
{
    private readonly IDocumentAttachmentOperationsProxy documentAttachmentOperationsProxy;

    public DocumentAttachmentOperationsImpl(IDocumentAttachmentOperationsProxy documentAttachmentOperationsProxy)
    {
        this.documentAttachmentOperationsProxy = documentAttachmentOperationsProxy;
    }

    /// <summary>
    /// Handlers live on the proxy's event, so removal needs the delegate instance that was added.
    /// </summary>
    public event CloseDocumentAttachmentResultEventHandler CloseDocumentAttachmentResultEvent
    {
        add => documentAttachmentOperationsProxy.CloseDocumentAttachmentResultEvent += value;
        remove => documentAttachmentOperationsProxy.CloseDocumentAttachmentResultEvent -= value;
    }

    public void SetAuthorizationContext(IAuthorizationContext context)
    {
          documentAttachmentOperationsProxy.SetAuthorizationContext(context);
    }

    /// <summary>
    /// The file name passes through unchanged, so null or missing file handling is left to the
    /// proxy.
    /// </summary>
    public IDocumentAttachmentInfo GetLocalDocumentAttachmentInfo(string fullFileName)
    {
        return documentAttachmentOperationsProxy.GetLocalDocumentAttachmentInfo(fullFileName);
    }

    public ICloseDocumentAttachmentResult CheckCloseDocumentAttachmentResult()
    {
        return documentAttachmentOperationsProxy.CheckCloseDocumentAttachmentResult();
    }

    /// <summary>
    /// Returns nothing. The outcome is read with CheckCloseDocumentAttachmentResult from the same
    /// proxy.
    /// </summary>
    public void CloseDocumentAttachment(string fullFileName, bool raiseEvent = true)
    {
        documentAttachmentOperationsProxy.CloseDocumentAttachment(fullFileName, raiseEvent);
    }

    /// <summary>
    /// The state is an integer whose meaning is set by the proxy. No range check is done here.
    /// </summary>
    public void SetAttachmentState(string fullFileName, int state)
    {
        documentAttachmentOperationsProxy.SetAttachmentState(fullFileName, state);
    }
}

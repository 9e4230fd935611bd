/*
 * Passes document attachment calls straight to an IDocumentAttachmentOperationsProxy, with no
 * logging, argument checks or window-handle conversion. Closing is started by
 * CloseDocumentAttachment, and its outcome is read either from CloseDocumentAttachmentResultEvent
 * or from CheckCloseDocumentAttachmentResult.
 */
using ZentaNor.Client.COM.Interfaces;
namespace ZentaNor.Client.BusinessLogic
{
  public class DocumentAttachmentOperationsImpl(IDocumentAttachmentOperationsProxy documentAttachmentOperationsProxy)
    : IDocumentAttachmentOperationsImpl
  {
    private readonly IDocumentAttachmentOperationsProxy documentAttachmentOperationsProxy = documentAttachmentOperationsProxy;

    #region 1 event
    /// <summary>
    /// Subscriptions are stored on the proxy's event; this class keeps no handler list.
    /// </summary>
    public event CloseDocumentAttachmentResultEventHandler CloseDocumentAttachmentResultEvent
    {
      add
      {
        this.documentAttachmentOperationsProxy.CloseDocumentAttachmentResultEvent += value;
      }
      remove
      {
        this.documentAttachmentOperationsProxy.CloseDocumentAttachmentResultEvent -= value;
      }
    }
    #endregion

    public void SetAuthorizationContext(IAuthorizationContext context)
    {
      documentAttachmentOperationsProxy.SetAuthorizationContext(context);
    }

    public IDocumentAttachmentInfo GetLocalDocumentAttachmentInfo(string fullFileName)
    {
      return documentAttachmentOperationsProxy.GetLocalDocumentAttachmentInfo(fullFileName);
    }
    
    public ICloseDocumentAttachmentResult CheckCloseDocumentAttachmentResult()
    {
      return documentAttachmentOperationsProxy.CheckCloseDocumentAttachmentResult();
    }
    
    /// <summary>
    /// raiseEvent defaults to true and is forwarded as is; whether the event fires is left to the
    /// proxy.
    /// </summary>
    public void CloseDocumentAttachment(string fullFileName, bool raiseEvent = true)
    {
      documentAttachmentOperationsProxy.CloseDocumentAttachment(fullFileName, raiseEvent);
    }
    
    /// <summary>
    /// state is an int passed through without range checking.
    /// </summary>
    public void SetAttachmentState(string fullFileName, int state)
    {
      documentAttachmentOperationsProxy.SetAttachmentState(fullFileName, state);
    }
  }
}

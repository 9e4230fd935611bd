/*
 * Forwards document and attachment state changes and the authorization context to an
 * IDocumentOperationsProxy unchanged. Every member is virtual, so a subclass can add steps before
 * or after the forwarding.
 */
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic
{
  public class DocumentOperationsImpl(IDocumentOperationsProxy documentOperationsProxy)
    : IDocumentOperationsImpl
  {
    private readonly IDocumentOperationsProxy documentOperationsProxy = documentOperationsProxy;

    public virtual void SetAuthorizationContext(IAuthorizationContext context)
    {
      documentOperationsProxy.SetAuthorizationContext(context);
    }
    
    /// <summary>
    /// localPath and the int state reach the proxy unchecked; any validation is left to the proxy.
    /// </summary>
    public virtual void SetDocumentState(string localPath, int state)
    {
      documentOperationsProxy.SetDocumentState(localPath, state);
    }
    
    public virtual void SetAttachmentState(string localPath, int state)
    {
      documentOperationsProxy.SetAttachmentState(localPath, state);
    }
  }
}

/*
 * Forwards lock, unlock and state calls to an IDocumentOperations2Proxy. It does not derive from
 * DocumentOperationsImpl, and it holds its own separate proxy.
 */
using ZentaNor.Client.COM.Interfaces;
using System;

namespace ZentaNor.Client.BusinessLogic
{
  public class DocumentOperationsImpl2(IDocumentOperations2Proxy documentOperations2Proxy) : IDocumentOperations2Impl
  {
    private readonly IDocumentOperations2Proxy documentOperations2Proxy = documentOperations2Proxy;
    
    /// <summary>
    /// LockDocument and UnlockDocument both take the same local path and forward it unchanged.
    /// </summary>
    public void LockDocument(string localPath)
    {
      documentOperations2Proxy.LockDocument(localPath);
    }
    
    /// <summary>
    /// Marked Obsolete without a message, so callers get a warning, but the call is still forwarded
    /// to the proxy.
    /// </summary>
    [Obsolete]
    public void SetAttachmentState(string localPath, int state)
    {
      documentOperations2Proxy.SetAttachmentState(localPath, state);
    }
    
    public void SetAuthorizationContext(IAuthorizationContext context)
    {
      documentOperations2Proxy.SetAuthorizationContext(context);
    }
    
    public void SetDocumentState(string localPath, int state)
    {
      documentOperations2Proxy.SetDocumentState(localPath, state);
    }
    
    public void UnlockDocument(string localPath)
    {
      documentOperations2Proxy.UnlockDocument(localPath);
    }
  }
}

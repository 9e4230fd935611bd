/*
 * Forwards document state changes and the authorization context to one proxy. All three methods
 * are virtual, so a derived class can replace each forward.
 */
using System;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations;

public class DocumentOperationsImpl : IDocumentOperationsImpl
{
    private readonly IDocumentOperationsProxy documentOperationsProxy;

    public DocumentOperationsImpl(IDocumentOperationsProxy documentOperationsProxy)
    {
        this.documentOperationsProxy = documentOperationsProxy;
    }

    /// <summary>
    /// Virtual, so an override can add more targets while still calling this to reach the proxy.
    /// </summary>
    public virtual void SetAuthorizationContext(IAuthorizationContext context)
    {
        this.documentOperationsProxy.SetAuthorizationContext(context);
    }

    public virtual void SetDocumentState(string localPath, int state)
    {
        documentOperationsProxy.SetDocumentState(localPath, state);
    }

    /// <summary>
    /// The attribute's message points callers to IDocumentAttachmentOperations.SetAttachmentState,
    /// yet this method still forwards the path and state to the document operations proxy.
    /// </summary>
    [Obsolete(
        "This method not longer in use. Please use ZentaNor.Client.COM.Interfaces.IDocumentAttachmentOperations.SetAttachmentState(System.String,System.Int32)")]
    public virtual void SetAttachmentState(string localPath, int state)
    {
        documentOperationsProxy.SetAttachmentState(localPath, state);
    }
}

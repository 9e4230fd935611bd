/*
 * Forwards the upload-document dialog's calls and result-event subscriptions directly to its
 * proxy, without tracing or exception handling, so proxy exceptions reach the caller as they are.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic
{
  public class UploadDocumentDialogImpl : IUploadDocumentDialogImpl
  {
    private readonly IUploadDocumentDialogProxy uploadDocumentDialogProxy;

    public UploadDocumentDialogImpl(IUploadDocumentDialogProxy uploadDocumentDialogProxy)
    {
      this.uploadDocumentDialogProxy = uploadDocumentDialogProxy;
    }

    #region IUploadDocumentDialog implementation
    public event UploadDocumentDialogResultEventHandler UploadDocumentDialogResultEvent
    {
      add
      {

        uploadDocumentDialogProxy.UploadDocumentDialogResultEvent += value;
      }

      remove
      {
        uploadDocumentDialogProxy.UploadDocumentDialogResultEvent -= value;
      }
    }

    /// <summary>
    /// Virtual, so a subclass can also send the context to further targets.
    /// </summary>
    public virtual void SetAuthorizationContext(IAuthorizationContext context)
    {
      uploadDocumentDialogProxy.SetAuthorizationContext(context);
    }

    public void ShowUploadDocumentDialog(string filePath, object parentWindowHandle = null, bool raiseEvent = true)
    {
      // Only the caller's window handle object is converted before the call; filePath and
      // raiseEvent pass through unchanged.
      var parentWindowHandlePointer = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
      uploadDocumentDialogProxy.ShowUploadDocumentDialog(filePath, parentWindowHandlePointer, raiseEvent);
    }

    public IUploadDocumentDialogResult CheckUploadDocumentDialogResult()
    {
      return uploadDocumentDialogProxy.CheckUploadDocumentDialogResult();
    }
    #endregion
  }
}

/*
 * Forwards the attachment dialog's calls and event subscriptions straight to the proxy given at
 * construction, with no tracing or exception handling. Any exception from the proxy therefore
 * reaches the caller unchanged. Showing the dialog and uploading each have their own result event
 * and their own result-check method.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic
{
  public class SaveAttachmentDialogImpl : ISaveAttachmentDialogImpl
  {
    /// <summary>
    /// Set once in the constructor and used by every member for forwarding.
    /// </summary>
    private readonly ISaveAttachmentDialogProxy saveAttachmentDialogProxy;

    public SaveAttachmentDialogImpl(ISaveAttachmentDialogProxy proxy)
    {
      saveAttachmentDialogProxy = proxy;
    }

    #region ISaveAttachmentDialog implementation

    public event SaveAttachmentDialogResultEventHandler SaveAttachmentDialogResultEvent
    {
      add
      {
        saveAttachmentDialogProxy.SaveAttachmentDialogResultEvent += value;
      }
      remove
      {
        saveAttachmentDialogProxy.SaveAttachmentDialogResultEvent -= value;
      }
    }

    public event UploadAttachmentResultEventHandler UploadAttachmentResultEvent
    {
      add
      {
        saveAttachmentDialogProxy.UploadAttachmentResultEvent += value;
      }
      remove
      {
        saveAttachmentDialogProxy.UploadAttachmentResultEvent -= value;
      }
    }

    public void SetAuthorizationContext(IAuthorizationContext context)
    {
      saveAttachmentDialogProxy.SetAuthorizationContext(context);
    }

    /// <summary>
    /// The handle parameter is named parentWindowHandler here. It is passed through
    /// ComDataHelper.CheckParentWindowHandle before the proxy sees it, while every other argument
    /// goes through unchanged, in the same order.
    /// </summary>
    public void ShowSaveAttachmentDialog(
      string attachmentType,
      string originalFilePath,
      string revisedFilePath,
      string supportedExtensions,
      string initialFileName = null,
      string initialExtension = null,
      string initialDescription = null,
      string dialogTitle = null,
      string mainButtonCaption = null,
      object parentWindowHandler = null,
      bool raiseEvent = true)
    {
      var parentWindowHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandler);
      saveAttachmentDialogProxy.ShowSaveAttachmentDialog(
        attachmentType,
        originalFilePath,
        revisedFilePath,
        supportedExtensions,
        initialFileName,
        initialExtension,
        initialDescription,
        dialogTitle,
        mainButtonCaption,
        parentWindowHandle,
        raiseEvent);
    }

    /// <summary>
    /// Takes no window handle, so unlike the dialog call nothing is converted before forwarding.
    /// </summary>
    public void UploadAttachment(ISaveAttachmentInfo attachmentInfo, string attachmentFilePath, bool raiseEvent = true)
    {
      saveAttachmentDialogProxy.UploadAttachment(attachmentInfo, attachmentFilePath, raiseEvent);
    }

    /// <summary>
    /// Returns the dialog operation's result only; upload results come from
    /// CheckUploadAttachmentOperationResult.
    /// </summary>
    public IAttachmentOperationResult CheckShowSaveAttachmentOperationResult()
    {
      return saveAttachmentDialogProxy.CheckShowSaveAttachmentOperationResult();
    }

    public IAttachmentOperationResult CheckUploadAttachmentOperationResult()
    {
      return saveAttachmentDialogProxy.CheckUploadAttachmentOperationResult();
    }
    #endregion
  }
}

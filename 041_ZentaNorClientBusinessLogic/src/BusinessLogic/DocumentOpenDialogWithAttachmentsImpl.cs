/*
 * Adapts an IDocumentOpenDialogWithAttachmentsProxy for open, read-only open, select and read-only
 * PDF dialogs. Each dialog method first passes the caller's parent window object through
 * ComDataHelper.CheckParentWindowHandle and then forwards the remaining arguments. Results come
 * back through three events whose subscriptions are held by the proxy, or through the three Check
 * methods. Nothing is logged or caught here, so exceptions from the helper or the proxy reach the
 * caller directly.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic
{
  public class DocumentOpenDialogWithAttachmentsImpl(
    IDocumentOpenDialogWithAttachmentsProxy documentOpenDialogWithAttachmentsProxy) : IDocumentOpenDialogWithAttachmentsImpl
  {
    private readonly IDocumentOpenDialogWithAttachmentsProxy documentOpenDialogWithAttachmentsProxy = documentOpenDialogWithAttachmentsProxy;

    #region 3 events
    /// <summary>
    /// OpenResultEvent and OpenReadOnlyPdfResultEvent share the
    /// ProcessDocumentOrAttachmentEventHandler type, so a single handler method can be attached to
    /// both.
    /// </summary>
    public event ProcessDocumentOrAttachmentEventHandler OpenResultEvent
    {
      add
      {
        documentOpenDialogWithAttachmentsProxy.OpenResultEvent += value;
      }
      remove
      {
        documentOpenDialogWithAttachmentsProxy.OpenResultEvent -= value;
      }
    }

    public event SelectDocumentOrAttachmentResultEventHandler SelectResultEvent
    {
      add
      {
        documentOpenDialogWithAttachmentsProxy.SelectResultEvent += value;
      }
      remove
      {
        documentOpenDialogWithAttachmentsProxy.SelectResultEvent -= value;
      }
    }
    
    public event ProcessDocumentOrAttachmentEventHandler OpenReadOnlyPdfResultEvent
    {
      add
      {
        documentOpenDialogWithAttachmentsProxy.OpenReadOnlyPdfResultEvent += value;
      }
      remove
      {
        documentOpenDialogWithAttachmentsProxy.OpenReadOnlyPdfResultEvent -= value;
      }
    }
    #endregion

    /// <summary>
    /// Virtual so a derived class can pass the context on to further proxies as well.
    /// </summary>
    public virtual void SetAuthorizationContext(IAuthorizationContext context)
    {
      documentOpenDialogWithAttachmentsProxy.SetAuthorizationContext(context);
    }
    #region 3 check results
    /// <summary>
    /// CheckResult and CheckOpenReadOnlyPdfResult return the same collection type, but each
    /// forwards to its own proxy method.
    /// </summary>
    public IOpenDocumentOrAttachmentResultsCollection CheckResult()
    {
      return documentOpenDialogWithAttachmentsProxy.CheckResult();
    }
    
    public ISelectDocumentOrAttachmentResult CheckSelectResult()
    {
      return documentOpenDialogWithAttachmentsProxy.CheckSelectResult();
    }
    
    public IOpenDocumentOrAttachmentResultsCollection CheckOpenReadOnlyPdfResult()
    {
      return documentOpenDialogWithAttachmentsProxy.CheckOpenReadOnlyPdfResult();
    }
    #endregion

    /// <summary>
    /// Every parameter is optional: Open() with no arguments forwards null path and file types, no
    /// local browsing, single selection and a null parent window.
    /// </summary>
    public void Open(
      string navigationPath = null,
      string fileTypes = null,
      bool showBrowseLocal = false,
      bool allowMultiSelection = false,
      object parentWindowHandle = null,
      bool raiseEvent = true, 
      bool doNotShowActivity = false)
    {
      // Converted before the proxy call, so a rejected handle stops the call before any dialog
      // work starts.
      var parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
      
      documentOpenDialogWithAttachmentsProxy.Open(navigationPath, fileTypes, showBrowseLocal, allowMultiSelection,
      parentHandle, raiseEvent, doNotShowActivity);
    }
    
    /// <summary>
    /// Differs from Open only in the extra dialogTitle, which comes second, and in forwarding to
    /// OpenAsReadonly.
    /// </summary>
    public void OpenAsReadonly(
      string navigationPath = null,
      string dialogTitle = null,
      string fileTypes = null,
      bool showBrowseLocal = false,
      bool allowMultiSelection = false,
      object parentWindowHandle = null,
      bool raiseEvent = true,
      bool doNotShowActivity = false)
    {
      var parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

      documentOpenDialogWithAttachmentsProxy.OpenAsReadonly(navigationPath, dialogTitle, fileTypes, showBrowseLocal,
        allowMultiSelection, parentHandle, raiseEvent, doNotShowActivity);
    }
    
    /// <summary>
    /// dialogTitle, selectButtonCaption and fileTypes have no defaults here, unlike the open
    /// methods. The outcome is read through SelectResultEvent or CheckSelectResult.
    /// </summary>
    public void Select(
      string dialogTitle,
      string selectButtonCaption,
      string fileTypes,
      bool allowMultiSelection = false,
      object parentWindowHandle = null,
      bool raiseEvent = true)
    {
      var parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

      documentOpenDialogWithAttachmentsProxy.Select(dialogTitle, selectButtonCaption, fileTypes,
        allowMultiSelection, parentHandle, raiseEvent);
    }
    
    /// <summary>
    /// Its outcome is read through OpenReadOnlyPdfResultEvent or CheckOpenReadOnlyPdfResult.
    /// </summary>
    public void OpenReadOnlyPdf(
      string navigationPath = null,
      string dialogTitle = null,
      string fileTypes = null,
      bool showBrowseLocal = false,
      bool allowMultiSelection = false,
      object parentWindowHandle = null,
      bool raiseEvent = true,
      bool doNotShowActivity = false)
    {
      var parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

      documentOpenDialogWithAttachmentsProxy.OpenReadOnlyPdf(navigationPath, dialogTitle, fileTypes,
        showBrowseLocal, allowMultiSelection, parentHandle, raiseEvent);
    }
  }
}

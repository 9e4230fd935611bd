/*
 * Offers document-or-attachment open dialogs in four modes: Open, OpenAsReadonly, Select and
 * OpenReadOnlyPdf. All four are handed to one injected proxy. Each mode first passes the parent
 * window handle through ComDataHelper.CheckParentWindowHandle and forwards the checked value.
 * Results come back through three events on the proxy (open, select and read-only PDF) or through
 * the matching Check methods. Unlike DocumentOpenDialogImpl2, a single proxy serves every mode
 * here, so SetAuthorizationContext sets the context once.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class DocumentOpenDialogWithAttachmentsImpl:IDocumentOpenDialogWithAttachmentsImpl
    {
        /// <summary>
        /// Sole dependency. Every event accessor, dialog call and Check method goes through it.
        /// </summary>
        private readonly IDocumentOpenDialogWithAttachmentsProxy documentOpenDialogWithAttachmentsProxy;
        public DocumentOpenDialogWithAttachmentsImpl(IDocumentOpenDialogWithAttachmentsProxy documentOpenDialogWithAttachmentsProxy)
        {
            this.documentOpenDialogWithAttachmentsProxy = documentOpenDialogWithAttachmentsProxy;
        }

        /// <summary>
        /// Like the other two events, this subscribes on the proxy. Removing a handler here removes
        /// it from the proxy's event.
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

        /// <summary>
        /// Virtual so a subclass can extend it. Here one call covers all four modes because they
        /// share the one proxy.
        /// </summary>
        public virtual void SetAuthorizationContext(IAuthorizationContext context)
        {
            documentOpenDialogWithAttachmentsProxy.SetAuthorizationContext(context);
        }

        public IOpenDocumentOrAttachmentResultsCollection CheckResult()
        {
            return this.documentOpenDialogWithAttachmentsProxy.CheckResult();
        }

        /// <summary>
        /// CheckResult and CheckOpenReadOnlyPdfResult return a results collection, while this
        /// returns a single selection result.
        /// </summary>
        public ISelectDocumentOrAttachmentResult CheckSelectResult()
        {
            return this.documentOpenDialogWithAttachmentsProxy.CheckSelectResult();
        }

        public IOpenDocumentOrAttachmentResultsCollection CheckOpenReadOnlyPdfResult()
        {
            return documentOpenDialogWithAttachmentsProxy.CheckOpenReadOnlyPdfResult();
        }

        /// <summary>
        /// Same argument list and defaults as DocumentOpenDialogImpl.Open, but sent to the
        /// attachments-aware proxy.
        /// </summary>
        public void Open(string navigationPath = null, string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false,object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            var parentWindowHandleChecked = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            documentOpenDialogWithAttachmentsProxy.Open(navigationPath, fileTypes, showBrowseLocal, allowMultiSelection, parentWindowHandleChecked, raiseEvent, doNotShowActivity);
        }

        public void OpenAsReadonly(string navigationPath = null, string dialogTitle = null,string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false,object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            var parentWindowHandleChecked = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            documentOpenDialogWithAttachmentsProxy.OpenAsReadonly(navigationPath, dialogTitle, fileTypes, showBrowseLocal, allowMultiSelection, parentWindowHandleChecked, raiseEvent, doNotShowActivity);
        }

        /// <summary>
        /// Select here takes no doNotShowActivity flag. The proxy receives only the title, caption,
        /// filter, multi-select flag, checked handle and raiseEvent.
        /// </summary>
        public void Select( string dialogTitle, string selectButtonCaption, string fileTypes, bool allowMultiSelection = false,object parentWindowHandle = null, bool raiseEvent = true)
        {
            var parentWindowHandleChecked = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            documentOpenDialogWithAttachmentsProxy.Select(dialogTitle, selectButtonCaption, fileTypes, allowMultiSelection, parentWindowHandleChecked, raiseEvent);
        }

        /// <summary>
        /// With all defaults, this opens with no path, title or filter, no local browsing and
        /// single selection, and raiseEvent is true.
        /// </summary>
        public void OpenReadOnlyPdf(string navigationPath = null, string dialogTitle = null, string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false, object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            var parentWindowHandleChecked = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            documentOpenDialogWithAttachmentsProxy.OpenReadOnlyPdf(navigationPath, dialogTitle, fileTypes, showBrowseLocal, allowMultiSelection, parentWindowHandleChecked, raiseEvent);
        }
    }
}

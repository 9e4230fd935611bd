/*
 * Extends the document-open wrapper with a read-only PDF mode served by a second proxy. Open,
 * OpenAsReadonly and Select still go to the first proxy through the base class. The constructor
 * hands the first proxy to the base and keeps the second, so the class needs both to be supplied.
 * Read-only PDF results arrive through OpenReadOnlyPdfResultEvent or CheckOpenReadOnlyPdfResult,
 * both on the second proxy.
 */
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class DocumentOpenDialogImpl2:DocumentOpenDialogImpl,IDocumentOpenDialogImpl2
    {
        private readonly IDocumentOpenDialogProxy2 documentOpenDialogProxy2;
        public DocumentOpenDialogImpl2(IDocumentOpenDialogProxy documentOpenDialogProxy, IDocumentOpenDialogProxy2 documentOpenDialogProxy2)
            :base(documentOpenDialogProxy)
        {
            this.documentOpenDialogProxy2 = documentOpenDialogProxy2;
        }
        public event ProcessDocumentEventHandler OpenReadOnlyPdfResultEvent
        {
            add
            {
                documentOpenDialogProxy2.OpenReadOnlyPdfResultEvent += value;
            }
 
            remove
            {
                documentOpenDialogProxy2.OpenReadOnlyPdfResultEvent -= value;
            }
        }

        /// <summary>
        /// Sets the same context on both proxies, base first. Dropping either call would leave one
        /// of the two dialog paths without it.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            documentOpenDialogProxy2.SetAuthorizationContext(context);
        }

        public IOpenResultsCollection CheckOpenReadOnlyPdfResult()
        {
            return documentOpenDialogProxy2.CheckOpenReadOnlyPdfResult();
        }

        public void OpenReadOnlyPdf(string navigationPath = null, string dialogTitle = null, string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false, object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            // Uses the longer ComDataHelper name because this file imports only the interfaces
            // namespace. All eight arguments reach the second proxy in declared order.
            var parentWindowHandleChecked = COM.Helpers.ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            documentOpenDialogProxy2.OpenReadOnlyPdf(navigationPath, dialogTitle, fileTypes, showBrowseLocal, allowMultiSelection, parentWindowHandleChecked, raiseEvent, doNotShowActivity);
        }
    }
}

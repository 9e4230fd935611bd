/*
 * Extends the COM open dialog with a read-only PDF open operation that a second implementation
 * serves. The inherited open, select and read-only members still forward to the first
 * implementation. Both implementations therefore need the authorization context, and the override
 * sends it to each.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("B7457FB5-5D0D-4AD9-BB2E-C8FCF89AB2F0")]
    [ProgId("ZentaNor.DocumentOpenDialog2")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IDocumentOpenDialogEvents2))]
    public class DocumentOpenDialog2 : DocumentOpenDialog, IDocumentOpenDialog2
    {
        /// <summary>
        /// Hidden from COM. Only OpenReadOnlyPdfResultEvent, CheckOpenReadOnlyPdfResult,
        /// OpenReadOnlyPdf and the SetAuthorizationContext override use it.
        /// </summary>
        [ComVisible(false)]
        public IDocumentOpenDialogImpl2 DocumentOpenDialogImpl2 { get; set; }

        public DocumentOpenDialog2(IDocumentOpenDialogImpl documentOpenDialogImpl, IDocumentOpenDialogImpl2 documentOpenDialogImpl2)
            : base(documentOpenDialogImpl)
        {
            DocumentOpenDialogImpl2 = documentOpenDialogImpl2;
        }

        public event ProcessDocumentEventHandler OpenReadOnlyPdfResultEvent
        {
            add => DocumentOpenDialogImpl2.OpenReadOnlyPdfResultEvent += value;
            remove => DocumentOpenDialogImpl2.OpenReadOnlyPdfResultEvent -= value;
        }

        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            // The base call runs first and sets the context on the first implementation. Because
            // the method is virtual, callers holding a DocumentOpenDialog reference to this object
            // also reach this override, so both implementations get the context.
            base.SetAuthorizationContext(context);
            DocumentOpenDialogImpl2.SetAuthorizationContext(context);
        }

        public IOpenResultsCollection CheckOpenReadOnlyPdfResult()
        {
            return DocumentOpenDialogImpl2.CheckOpenReadOnlyPdfResult();
        }

        public void OpenReadOnlyPdf(string navigationPath = null, string dialogTitle = null, string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false, object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            DocumentOpenDialogImpl2.OpenReadOnlyPdf(navigationPath, dialogTitle, fileTypes, showBrowseLocal, allowMultiSelection, parentWindowHandle, raiseEvent, doNotShowActivity);
        }
    }
}

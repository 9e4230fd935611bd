/*
 * Adds a second save dialog, ShowSaveDialog, served by a separate proxy, on top of the save-as
 * wrapper. Its SaveAs still uses the first proxy through the base class. Results of the new dialog
 * arrive through ShowSaveDialogResultEvent or CheckShowSaveDialogResult on the second proxy.
 * SetAuthorizationContext keeps both proxies on the same context, so the constructor needs both
 * proxies supplied.
 */
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class DocumentSaveDialogImpl2:DocumentSaveDialogImpl,IDocumentSaveDialogImpl2
    {
        private readonly IDocumentSaveDialogProxy2 documentSaveDialogProxy2;

        public DocumentSaveDialogImpl2(IDocumentSaveDialogProxy documentSaveDialogProxy, IDocumentSaveDialogProxy2 documentSaveDialogProxy2)
            :base(documentSaveDialogProxy)
        {
            this.documentSaveDialogProxy2 = documentSaveDialogProxy2;
        }

        public event SaveResultEventHandler ShowSaveDialogResultEvent
        {
            add
            {
                documentSaveDialogProxy2.ShowSaveDialogResultEvent += value;
            }
 
            remove
            {
                documentSaveDialogProxy2.ShowSaveDialogResultEvent -= value;
            }
        }

        /// <summary>
        /// The base call comes first so the first proxy, used by SaveAs, gets the context. The
        /// second proxy, used by ShowSaveDialog, then gets the same one.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            documentSaveDialogProxy2.SetAuthorizationContext(context);
        }

        public ISaveResult CheckShowSaveDialogResult()
        {
            return this.documentSaveDialogProxy2.CheckShowSaveDialogResult();
        }

        /// <summary>
        /// Unlike SaveAs, this has no checkin or custom-target flag but adds showAllFiles.
        /// versionDescription defaults to an empty string, and makeOfficial defaults to true.
        /// </summary>
        public void ShowSaveDialog(string fullFilePath, string supportedExtensions, string selectedExtension, string initialNavigationPath = null, string cabinetId = null, IProfileAttributesCollection attributes = null, string documentName = null, bool makeOfficial = true, string versionDescription = "", bool showAllFiles = false, object parentWindowHandle = null, bool showBrowseLocal = false,
            bool raiseEvent = true)
        {
            var parentWindowHandleChecked = COM.Helpers.ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            this.documentSaveDialogProxy2.ShowSaveDialog(fullFilePath, supportedExtensions, selectedExtension, initialNavigationPath,
                cabinetId, attributes, documentName, makeOfficial, versionDescription, 
                showAllFiles,
                parentWindowHandleChecked, showBrowseLocal, raiseEvent);
        }
    }
}

/*
 * Extends DocumentSaveDialog with ShowSaveDialog, its result event and a polling getter, all
 * served by a second Impl, IDocumentSaveDialogImpl2. The inherited SaveAs members keep using the
 * first Impl. Both Impls receive the same authorization context, and COM event sinks attach
 * through IDocumentSaveDialogEvents2.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System;
    using System.Runtime.InteropServices;
    using Helpers;
    using Interfaces;

    [Guid("1DCE5EFF-2F23-4D0B-B1FB-1A1FF17B25FA")]
    [ProgId("ZentaNor.DocumentSaveDialog2")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IDocumentSaveDialogEvents2))]
    public class DocumentSaveDialog2 : DocumentSaveDialog, IDocumentSaveDialog2
    {
        /// <summary>
        /// Hidden from COM. It holds the Impl behind ShowSaveDialog, ShowSaveDialogResultEvent and
        /// CheckShowSaveDialogResult, and is separate from the inherited DocumentSaveDialogImpl.
        /// </summary>
        [ComVisible(false)]
        public IDocumentSaveDialogImpl2 DocumentSaveDialogImpl2 { get; set; }

        public DocumentSaveDialog2(IDocumentSaveDialogImpl documentSaveDialogImpl, IDocumentSaveDialogImpl2 documentSaveDialogImpl2)
            : base(documentSaveDialogImpl)
        {
            DocumentSaveDialogImpl2 = documentSaveDialogImpl2;
        }

        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            // The base call runs first, so the first Impl gets the context before the second. If
            // that call throws, Impl2 never receives it.
            base.SetAuthorizationContext(context);
            DocumentSaveDialogImpl2.SetAuthorizationContext(context);
        }

        public event SaveResultEventHandler ShowSaveDialogResultEvent
        {
            add => DocumentSaveDialogImpl2.ShowSaveDialogResultEvent += value;
            remove => DocumentSaveDialogImpl2.ShowSaveDialogResultEvent -= value;
        }

        public ISaveResult CheckShowSaveDialogResult()
        {
            return DocumentSaveDialogImpl2.CheckShowSaveDialogResult();
        }

        public void ShowSaveDialog(
            string fullFilePath,
            string supportedExtensions,
            string selectedExtension,
            string initialNavigationPath = null,
            string cabinetId = null,
            IProfileAttributesCollection attributes = null,
            string documentName = null,
            bool makeOfficial = true,
            string versionDescription = "",
            bool showAllFiles = false,
            object parentWindowHandle = null,
            bool showBrowseLocal = false,
            bool raiseEvent = true)
        {
            // Unlike SaveAs, this takes no checkin or useCustomSaveTargetSelectedLogic argument,
            // adds showAllFiles, and names the description versionDescription. The thirteen
            // arguments go to Impl2 in declared order.
            DocumentSaveDialogImpl2.ShowSaveDialog(
                fullFilePath,
                supportedExtensions,
                selectedExtension,
                initialNavigationPath,
                cabinetId,
                attributes,
                documentName,
                makeOfficial,
                versionDescription,
                showAllFiles,
                parentWindowHandle,
                showBrowseLocal,
                raiseEvent);
        }
    }
}

/*
 * Adds a synchronous save dialog to DocumentSaveDialog2, served by a third Impl,
 * IDocumentSaveDialogImpl3, whose ISaveResult is handed back to the caller as a return value.
 * Events still arrive through IDocumentSaveDialogEvents2, as in the parent.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System;
    using System.Runtime.InteropServices;
    using Helpers;
    using Interfaces;

    [Guid("35B1B477-C9F9-49F4-B39A-2F8A45ECC51B")]
    [ProgId("ZentaNor.DocumentSaveDialog3")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IDocumentSaveDialogEvents2))]
    public class DocumentSaveDialog3 : DocumentSaveDialog2, IDocumentSaveDialog3
    {
        /// <summary>
        /// Hidden from COM and used only by ShowSaveDialogSynchronously and
        /// SetAuthorizationContext.
        /// </summary>
        [ComVisible(false)]
        public IDocumentSaveDialogImpl3 DocumentSaveDialogImpl3 { get; set; }

        public DocumentSaveDialog3(IDocumentSaveDialogImpl documentSaveDialogImpl, IDocumentSaveDialogImpl2 documentSaveDialogImpl2, IDocumentSaveDialogImpl3 documentSaveDialogImpl3)
            : base(documentSaveDialogImpl, documentSaveDialogImpl2)
        {
            DocumentSaveDialogImpl3 = documentSaveDialogImpl3;
        }

        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            // The context reaches the three Impls in order: the first and second through the base
            // chain, then this one.
            base.SetAuthorizationContext(context);
            DocumentSaveDialogImpl3.SetAuthorizationContext(context);
        }

        public ISaveResult ShowSaveDialogSynchronously(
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
            bool showBrowseLocal = false)
        {
            // Takes ShowSaveDialog's arguments without raiseEvent, and the result comes back as
            // the return value. All twelve arguments are forwarded to Impl3 unchanged.
            return DocumentSaveDialogImpl3.ShowSaveDialogSynchronously(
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
                showBrowseLocal);
        }
    }
}

/*
 * Wraps a document save-as dialog proxy. SaveAs checks the parent window handle through
 * ComDataHelper and forwards it with the file, extension, location, profile and check-in options,
 * in the proxy's parameter order. Two proxy events are exposed, one for the save result and one
 * for a selected save target, and CheckResult returns the proxy's save result.
 * SetAuthorizationContext is virtual so DocumentSaveDialogImpl2 can also pass the context to its
 * second proxy.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class DocumentSaveDialogImpl : IDocumentSaveDialogImpl
    {
        private readonly IDocumentSaveDialogProxy documentSaveDialogProxy;

        public DocumentSaveDialogImpl(IDocumentSaveDialogProxy documentSaveDialogProxy)
        {
            this.documentSaveDialogProxy = documentSaveDialogProxy;
        }

        public event SaveResultEventHandler SaveAsResultEvent
        {
            add
            {
                documentSaveDialogProxy.SaveAsResultEvent += value;
            }

            remove
            {
                documentSaveDialogProxy.SaveAsResultEvent -= value;
            }
        }

        public event SaveTargetSelectedEventHandler SaveTargetSelectedEvent
        {
            add
            {
                documentSaveDialogProxy.SaveTargetSelectedEvent += value;
            }

            remove
            {
                documentSaveDialogProxy.SaveTargetSelectedEvent -= value;
            }
        }

        public virtual void SetAuthorizationContext(IAuthorizationContext context)
        {
            documentSaveDialogProxy.SetAuthorizationContext(context);
        }

        public ISaveResult CheckResult()
        {
            return this.documentSaveDialogProxy.CheckResult();
        }

        /// <summary>
        /// Arguments are passed to the proxy by position, so the order here must match the proxy's
        /// signature. For example, SaveAs(path, exts, ext) forwards null for the navigation path,
        /// cabinet, attributes and name, then false, true and an empty description (not null), then
        /// the checked handle, false, false and true.
        /// </summary>
        public void SaveAs(
            string fullFilePath,
            string supportedExtensions,
            string selectedExtension,
            string initialNavigationPath = null,
            string cabinetId = null,
            IProfileAttributesCollection attributes = null,
            string documentName=null,
            bool checkin = false,
            bool makeOfficial = true,
            string descr = "",
            object parentWindowHandle= null,
            bool useCustomSaveTargetSelectedLogic = false,
            bool showBrowseLocal = false,
            bool raiseEvent = true)
        {
            // The checked handle, not the caller's raw object, is what reaches the proxy. It sits
            // between descr and useCustomSaveTargetSelectedLogic.
            var parentWindowHandleChecked = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            this.documentSaveDialogProxy.SaveAs(fullFilePath, supportedExtensions, selectedExtension, initialNavigationPath,
                cabinetId, attributes, documentName, checkin, makeOfficial, descr,
                parentWindowHandleChecked,
                useCustomSaveTargetSelectedLogic, showBrowseLocal, raiseEvent);
        }
    }
}

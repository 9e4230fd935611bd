/*
 * Passes every member of the sub-versioning save dialog straight to its proxy, with no tracing.
 * That covers three event subscriptions, the authorization context, the SaveAs and ShowSaveDialog
 * calls with their result checks, and a synchronous dialog that returns its result. The only work
 * on the way is converting parentWindowHandle through ComDataHelper.CheckParentWindowHandle before
 * each of the three dialog calls. All other arguments, defaults included, reach the proxy
 * unchanged. Exceptions from the helper or the proxy go to the caller.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Decorators.Contract;
using ZentaNor.Client.COM.Helpers;

namespace ZentaNor.Client.BusinessLogic
{
    /// <inheritdoc cref="IDocumentSaveDialogWithSubVersioningImpl" />
    public class DocumentSaveDialogWithSubVersioningImpl : IDocumentSaveDialogWithSubVersioningImpl
    {
        /// <summary>
        /// Every member delegates to this proxy, which the constructor fixes.
        /// </summary>
        private readonly IDocumentSaveDialogWithSubVersioningProxy documentSaveDialogWithSubVersioningProxy;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentSaveDialogWithSubVersioningImpl"/> class.
        /// </summary>
        /// <param name="documentSaveDialogWithSubVersioningProxy">The document Save Dialog with Sub Versioning proxy.</param>
        public DocumentSaveDialogWithSubVersioningImpl(IDocumentSaveDialogWithSubVersioningProxy documentSaveDialogWithSubVersioningProxy)
        {
            this.documentSaveDialogWithSubVersioningProxy = documentSaveDialogWithSubVersioningProxy;
        }

        /// <inheritdoc />
        public virtual void SetAuthorizationContext(IAuthorizationContext context)
        {
            this.documentSaveDialogWithSubVersioningProxy.SetAuthorizationContext(context);
        }

        /// <inheritdoc />
        public event SaveWithSubVersioningResultEventHandler SaveAsResultEvent
        {
            // SaveAsResultEvent and ShowSaveDialogResultEvent share a delegate type but map to
            // different proxy events, so attaching a handler to one does not subscribe it to the
            // other.
            add
            {
                this.documentSaveDialogWithSubVersioningProxy.SaveAsResultEvent += value;
            }
            remove
            {
                this.documentSaveDialogWithSubVersioningProxy.SaveAsResultEvent -= value;
            }
        }

        /// <inheritdoc />
        public event SaveTargetSelectedEventHandler SaveTargetSelectedEvent
        {
            // Handlers go to the proxy's SaveTargetSelectedEvent and are invoked by the proxy, not
            // by this class.
            add
            {
                this.documentSaveDialogWithSubVersioningProxy.SaveTargetSelectedEvent += value;
            }
            remove
            {
                this.documentSaveDialogWithSubVersioningProxy.SaveTargetSelectedEvent -= value;
            }
        }

        /// <inheritdoc />
        public event SaveWithSubVersioningResultEventHandler ShowSaveDialogResultEvent
        {
            add
            {
                this.documentSaveDialogWithSubVersioningProxy.ShowSaveDialogResultEvent += value;
            }
            remove
            {
                this.documentSaveDialogWithSubVersioningProxy.ShowSaveDialogResultEvent -= value;
            }
        }

        /// <inheritdoc />
        public void SaveAs(string fullFilePath, string supportedExtensions, string selectedExtension, string initialNavigationPath = null, string cabinetId = null, IProfileAttributesCollection attributes = null, string documentName = null, bool checkin = false, bool makeOfficial = true, bool isSubVersion = false, string descr = "", object parentWindowHandle = null, bool useCustomSaveTargetSelectedLogic = false, bool showBrowseLocal = false, bool raiseEvent = true)
        {
            // With the defaults, checkin is false, makeOfficial true, isSubVersion false, descr
            // empty and raiseEvent true, and each reaches the proxy in this same order.
            var parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

            this.documentSaveDialogWithSubVersioningProxy.SaveAs(fullFilePath, supportedExtensions, selectedExtension, initialNavigationPath, cabinetId, attributes, documentName, checkin, makeOfficial, isSubVersion, descr, parentHandle, useCustomSaveTargetSelectedLogic, showBrowseLocal, raiseEvent);
        }

        /// <inheritdoc />
        public ISaveWithSubVersioningResult CheckResult()
        {
            // Reads the proxy's CheckResult, which is separate from CheckShowSaveDialogResult
            // below.
            return this.documentSaveDialogWithSubVersioningProxy.CheckResult();
        }

        /// <inheritdoc />
        public void ShowSaveDialog(string fullFilePath, string supportedExtensions, string selectedExtension, string initialNavigationPath = null, string cabinetId = null, IProfileAttributesCollection attributes = null, string documentName = null, bool makeOfficial = true, bool isSubVersion = false, string versionDescription = "", bool showAllFiles = false, object parentWindowHandle = null, bool showBrowseLocal = false, bool raiseEvent = true)
        {
            // Unlike SaveAs, this call takes showAllFiles and versionDescription rather than
            // checkin and descr. The handle is converted the same way.
            var parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

            this.documentSaveDialogWithSubVersioningProxy.ShowSaveDialog(fullFilePath, supportedExtensions, selectedExtension, initialNavigationPath, cabinetId, attributes, documentName, makeOfficial, isSubVersion, versionDescription, showAllFiles, parentHandle, showBrowseLocal, raiseEvent);
        }

        /// <inheritdoc />
        public ISaveWithSubVersioningResult CheckShowSaveDialogResult()
        {
            return this.documentSaveDialogWithSubVersioningProxy.CheckShowSaveDialogResult();
        }

        /// <inheritdoc />
        public ISaveWithSubVersioningResult ShowSaveDialogSynchronously(string fullFilePath, string supportedExtensions, string selectedExtension, string initialNavigationPath = null, string cabinetId = null, IProfileAttributesCollection attributes = null, string documentName = null, bool makeOfficial = true, bool isSubVersion = false, string versionDescription = "", bool showAllFiles = false, object parentWindowHandle = null, bool showBrowseLocal = false)
        {
            var parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

            // Has no raiseEvent parameter, and the proxy's result is returned straight to the
            // caller.
            return this.documentSaveDialogWithSubVersioningProxy.ShowSaveDialogSynchronously(fullFilePath, supportedExtensions, selectedExtension, initialNavigationPath, cabinetId, attributes, documentName, makeOfficial, isSubVersion, versionDescription, showAllFiles, parentHandle, showBrowseLocal);
        }
    }
}

/*
 * Wraps one document-open proxy behind three dialog modes: Open, OpenAsReadonly and Select. Every
 * mode first passes the caller's parent window handle through
 * ComDataHelper.CheckParentWindowHandle, then forwards all other arguments as given. Results are
 * exposed two ways. OpenResultEvent and CheckResult, which returns a collection, cover opening.
 * SelectResultEvent and CheckSelectResult, which returns a single result, cover selection. The
 * events add and remove handlers on the proxy itself, so no subscription state lives in this
 * class.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class DocumentOpenDialogImpl: IDocumentOpenDialogImpl
    {
        /// <summary>
        /// Private, so the derived DocumentOpenDialogImpl2 can use this proxy only through the base
        /// members.
        /// </summary>
        private readonly IDocumentOpenDialogProxy documentOpenDialogProxy;
        public DocumentOpenDialogImpl(IDocumentOpenDialogProxy documentOpenDialogProxy)
        {
            this.documentOpenDialogProxy = documentOpenDialogProxy;
        }

        public event ProcessDocumentEventHandler OpenResultEvent
        {
            add
            {
                documentOpenDialogProxy.OpenResultEvent += value;
            }

            remove
            {
                documentOpenDialogProxy.OpenResultEvent -= value;
            }
        }

        public event SelectResultEventHandler SelectResultEvent
        {
            add
            {
                documentOpenDialogProxy.SelectResultEvent += value;
            }

            remove
            {
                documentOpenDialogProxy.SelectResultEvent -= value;
            }
        }

        /// <summary>
        /// Virtual so DocumentOpenDialogImpl2 can extend it to a second proxy. An override must
        /// still call this version, or this proxy never receives the context from this class.
        /// </summary>
        public virtual void SetAuthorizationContext(IAuthorizationContext context)
        {
            documentOpenDialogProxy.SetAuthorizationContext(context);
        }

        /// <summary>
        /// Returns the proxy's result as it stands at the time of the call. Nothing is cached or
        /// cleared here.
        /// </summary>
        public IOpenResultsCollection CheckResult()
        {
            return this.documentOpenDialogProxy.CheckResult();
        }

        public ISelectResult CheckSelectResult()
        {
            return this.documentOpenDialogProxy.CheckSelectResult();
        }

        /// <summary>
        /// With all defaults, this opens with no navigation path or file filter, no local browsing,
        /// single selection and the event raised. doNotShowActivity is forwarded as given.
        /// </summary>
        public void Open(string navigationPath = null, string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection=false,object parentWindowHandle=null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            var parentWindowHandleChecked = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            documentOpenDialogProxy.Open(navigationPath, fileTypes, showBrowseLocal, allowMultiSelection, parentWindowHandleChecked, raiseEvent, doNotShowActivity);
        }

        public void OpenAsReadonly(string navigationPath = null,string dialogTitle = null,string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false,object parentWindowHandle=null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            var parentWindowHandleChecked = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            documentOpenDialogProxy.OpenAsReadonly(navigationPath, dialogTitle, fileTypes, showBrowseLocal,
                allowMultiSelection, parentWindowHandleChecked, raiseEvent, doNotShowActivity);
        }

        /// <summary>
        /// Title, button caption and file types have no defaults, so every caller must supply them.
        /// They are forwarded without checks.
        /// </summary>
        public void Select( string dialogTitle, string selectButtonCaption, string fileTypes, bool allowMultiSelection = false,object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            var parentWindowHandleChecked = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            this.documentOpenDialogProxy.Select(dialogTitle, selectButtonCaption, fileTypes, allowMultiSelection, parentWindowHandleChecked, raiseEvent, doNotShowActivity);
        }
    }
}

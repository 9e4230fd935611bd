/*
 * Wraps an upload document dialog proxy. ShowUploadDocumentDialog checks the parent window handle
 * via ComDataHelper and forwards it with the file path. The result comes back through
 * UploadDocumentDialogResultEvent, which adds and removes handlers directly on the proxy, or
 * through CheckUploadDocumentDialogResult.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class UploadDocumentDialogImpl: IUploadDocumentDialogImpl
    {
        private readonly IUploadDocumentDialogProxy uploadDocumentDialogProxy;

        public UploadDocumentDialogImpl(IUploadDocumentDialogProxy uploadDocumentDialogProxy)
        {
            this.uploadDocumentDialogProxy = uploadDocumentDialogProxy;
        }

        public event UploadDocumentDialogResultEventHandler UploadDocumentDialogResultEvent
        {
            add
            {
                this.uploadDocumentDialogProxy.UploadDocumentDialogResultEvent += value;
            }
            remove
            {
                this.uploadDocumentDialogProxy.UploadDocumentDialogResultEvent -= value;
            }
        }

        /// <summary>
        /// Virtual so a subclass can also pass the context to further proxies. It should call this
        /// version so the first proxy keeps receiving the context.
        /// </summary>
        public virtual void SetAuthorizationContext(IAuthorizationContext context)
        {
            this.uploadDocumentDialogProxy.SetAuthorizationContext(context);
        }

        /// <summary>
        /// filePath is forwarded unchecked. With defaults, the proxy gets the checked handle for
        /// null and raiseEvent true.
        /// </summary>
        public void ShowUploadDocumentDialog(string filePath, object parentWindowHandle = null, bool raiseEvent = true)
        {
            var parentWindowHandleChecked = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            this.uploadDocumentDialogProxy.ShowUploadDocumentDialog(filePath, parentWindowHandleChecked, raiseEvent);
        }

        public IUploadDocumentDialogResult CheckUploadDocumentDialogResult()
        {
            return this.uploadDocumentDialogProxy.CheckUploadDocumentDialogResult();
        }
    }
}

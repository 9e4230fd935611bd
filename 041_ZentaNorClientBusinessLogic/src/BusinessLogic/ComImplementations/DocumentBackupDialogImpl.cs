/*
 * Passes a document backup dialog through to an injected proxy. Show checks the parent window
 * handle via ComDataHelper and forwards it with the backup path, document name and version. The
 * event subscribes handlers directly on the proxy, and CheckResult returns the proxy's current
 * result.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Infrastructure;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class DocumentBackupDialogImpl:IDocumentBackupDialogImpl
    {
        private readonly IDocumentBackupDialogProxy documentBackupDialogProxy;


        public event BackupDialogResultEventHandler DocumentBackupDialogResultEvent
        {
            add
            {
                this.documentBackupDialogProxy.DocumentBackupDialogResultEvent+=value;
            }
            remove
            {
                this.documentBackupDialogProxy.DocumentBackupDialogResultEvent-=value;
            }
        }

        public DocumentBackupDialogImpl(IDocumentBackupDialogProxy documentBackupDialogProxy)
        {
            this.documentBackupDialogProxy = documentBackupDialogProxy;
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            this.documentBackupDialogProxy.SetAuthorizationContext(context);
        }

        public IDocumentBackupDialogResult CheckResult()
        {
            return this.documentBackupDialogProxy.CheckResult();
        }

        /// <summary>
        /// version defaults to 0 and is handed on as given. No range check is made here, so
        /// whatever 0 means is left to the proxy.
        /// </summary>
        public void Show(string backupFilePath, string documentName, int version = 0, object parentWindowHandle = null, bool raiseEvent = true)
        {
            var parentWindowHandleChecked = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            this.documentBackupDialogProxy.Show(backupFilePath, documentName, version, parentWindowHandleChecked, raiseEvent);
        }
    }
}

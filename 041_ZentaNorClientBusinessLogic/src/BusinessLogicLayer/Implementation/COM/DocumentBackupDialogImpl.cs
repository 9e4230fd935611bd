/*
 * Passes document backup dialog calls and event subscriptions straight to an injected proxy,
 * changing only the parent window handle before the dialog is shown. No decorator is involved, so
 * exceptions from the proxy reach the caller unchanged.
 */
namespace ZentaNor.Client.BusinessLogic
{
    using ZentaNor.Decorators.Contract;
    using ZentaNor.Decorators.Contract.DecoratorFactories;
    using Client.COM.Helpers;
    using Client.COM.Infrastructure;
    using Client.COM.Interfaces;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public class DocumentBackupDialogImpl : IDocumentBackupDialogImpl
    {
        #region Fields

        readonly IDocumentBackupDialogProxy documentBackupDialogProxy;

        #endregion

        #region  Ctor

        public DocumentBackupDialogImpl(IDocumentBackupDialogProxy documentBackupDialogProxy)
        {
            this.documentBackupDialogProxy = documentBackupDialogProxy;
        }

        #endregion

        #region IDocumentBackupDialogImpl Members

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            documentBackupDialogProxy.SetAuthorizationContext(context);
        }

        #endregion

        #region Events

        public event BackupDialogResultEventHandler DocumentBackupDialogResultEvent
        {
            // Handlers are attached to the proxy's event; this class keeps no delegate list of its
            // own.
            add { documentBackupDialogProxy.DocumentBackupDialogResultEvent += value; }
            remove { documentBackupDialogProxy.DocumentBackupDialogResultEvent -= value; }
        }

        #endregion

        #region IDocumentBackupDialog Members

        public IDocumentBackupDialogResult CheckResult()
        {
            return documentBackupDialogProxy.CheckResult();
        }

        public void Show(string backupFilePath, string documentName, int version = 0, object parentWindowHandle = null, bool raiseEvent = true)
        {
            // The caller's handle goes through ComDataHelper.CheckParentWindowHandle, and the
            // returned value, not the original, is what the proxy receives; version defaults to 0
            // when omitted.
            var parentWindowHandleLocal = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

            documentBackupDialogProxy.Show(backupFilePath, documentName, version, parentWindowHandleLocal, raiseEvent);
        }

        #endregion
    }
}
